/*
 * Starts an external process each time its trigger input allows work, using the command and
 * optional arguments from its ports. Environment variables in the command, such as %TEMP%, are
 * expanded before the start, while the arguments are passed as given. The started Process object
 * is sent on the process port and the outgoing trigger fires afterwards, so downstream nodes run
 * once the process has been launched, not when it has finished.
 */
#region Using Directives

using System;
using System.Diagnostics;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

#endregion

namespace SoltaNor.Lib.OS
{
    /// <summary>
    /// The NShellCommand can execute window shell commands in the node core process.
    /// </summary>
    [ResourceNodeInfo("OS")]
    public class NShellCommand : VisualNode
    {
        readonly InPort ipCommand;
        readonly InPort ipArgs;
        readonly TriggerInPort ipTrigger;
        readonly TriggerOutPort opTrigger;
        readonly OutPort opProcess;


        /// <summary>
        /// Creates an instance of the shell command node.
        /// </summary>
        public NShellCommand() : base(true,false) {

            ipTrigger = new TriggerInPort(this);
            opTrigger = new TriggerOutPort(this);

            ipCommand = new InPort(this, "command", typeof(string));
            ipArgs = new InPort(this, "args", typeof(string));

            ipArgs.IsMandatory = false;

            opProcess = new OutPort(this, "process", typeof(System.Diagnostics.Process));


            AttachExtension(new InPortPersistenceExt());
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            ipCommand.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
            ipArgs.AttachExtension(new PortVisualization(PortOrientation.TOP, 10));
            opProcess.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 0));
        }

        public override void Work(TokenSet ts)
        {
            // Nothing is read or started unless the trigger input permits this run.
            if (!ipTrigger.IsWorkingAllowed) return;

            string command = ts[ipCommand].GetValue<string>(null, true);
            string args = ts[ipArgs].GetValue<string>(null, true);

            // Without a command nothing starts, and neither the process port nor the outgoing
            // trigger is updated.
            if (command != null)
            {
                command = Environment.ExpandEnvironmentVariables(command);

                ProcessStartInfo startInfo = new ProcessStartInfo(command, args);
                Process process = Process.Start(startInfo);

                // The Process is passed on with the lowest state of the input set and the same
                // stream and index, so consumers can wait on or inspect it.
                opProcess.UpdateToken(process, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
                opTrigger.Trigger(ts);
            }
        }
    }
}
