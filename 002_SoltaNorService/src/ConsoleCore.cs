/*
 * Hosts one graph program for the console service. Initialize checks the system path, workspace
 * path and program file, then builds the message writer, configuration, runtime, node libraries
 * and stored runtime settings, and loads the graph with activations blocked and its events hooked.
 * Run unblocks and activates the nodes, waits on an auto-reset handle until Stop signals it, and
 * then disposes the runtime and message bus. Stop is reached from Ctrl+C, from the graph's Death
 * event or from a watched flag change, depending on the startup exit criteria. Run relies on the
 * graph and runtime that a successful Initialize sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoltaNor.Core;
using SoltaNor.Service.Properties;
using System.Threading;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Service
{
    internal class ConsoleCore
    {
        private readonly StartupSettings ss;

        private Runtime runtime;

        private MessageWriter msgw;

        private MessageBus msgbus;

        private DefaultConfiguration config;

        private SettingsManager setmgr;

        private IGraph graph;

        private String basePath;

        private String userPath;

        private String programFile;

        /// <summary>
        /// Set by the first StartLife event so that later StartLife events no longer touch
        /// exitFlag.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// Set by Stop; Run skips the wait when this is already true.
        /// </summary>
        private bool exitFlag = false;

        /// <summary>
        /// Auto-reset: one Set releases one WaitOne in Run. If Set happens before Run waits, the
        /// handle stays signalled until Run reaches it.
        /// </summary>
        private readonly EventWaitHandle exitEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        public ConsoleCore(StartupSettings ss)
        {
            this.ss = ss;
            Console.CancelKeyPress += Console_CancelKeyPress;
        }

        /// <summary>
        /// Setting e.Cancel keeps the runtime from ending the process itself, so Stop can dispose
        /// the graph first; the process then ends explicitly with exit code 0.
        /// </summary>
        private void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            Stop();
            e.Cancel = true;
            Environment.Exit(0);
        }

        public StartupSettings StartupSetting
        {
            get { return ss; }
        }

        public MessageWriter MessageWriter
        {
            get { return msgw; }
        }

        /// <summary>
        /// Stops and returns false at the first path check that fails; those checks also fill
        /// basePath, userPath and programFile, which later steps read. The log-level settings are
        /// inverted into the writer's Suppress flags, so LogError true means SuppressError false.
        /// </summary>
        public bool Initialize()
        {
            if (!CheckBasePath())
                return false;
            if (!CheckUserPath())
                return false;
            if (!CheckFile())
                return false;

            msgw = new MessageWriter();
            msgw.SuppressError = !ss.LogError;
            msgw.SuppressWarning = !ss.LogWarning;
            msgw.SuppressInformation = !ss.LogInfo;
            msgw.SuppressVerbose = !ss.LogVerbose;

            msgw.DateFormat = Properties.Resources.DateFormat;
            msgbus = MessageBus.DefaultInstance;
            // The writer is subscribed to the shared default bus before the configuration checks
            // run, so messages from those checks reach the console.
            msgbus.Message += msgw.WriteMessage;
            config = new DefaultConfiguration(basePath, userPath);
            config.CheckFixConfiguration(msgbus);
            runtime = new Runtime(config, msgbus);

            runtime.ThreadManager.UseMultiThreading = ss.UseMultiThreading;
            runtime.ThreadManager.MaxThreadCount = ss.ThreadCount;

            // Both library switches are passed negated: NoSystemLibs true becomes false for
            // loading system libraries, and the same holds for workspace libraries.
            runtime.NodeFactory.RegisterAllAvailableNodes(ss.AdditionalLibPaths, ss.AdditionalLibs, !ss.NoSystemLibs, !ss.NoWorkspaceLibs);

            // Runtime settings are read from the "runtime" group and handed to the runtime before
            // the program file is loaded.
            setmgr = new SettingsManager(config.SettingsPath);
            setmgr.RegisterGroup("runtime");
            setmgr.ReadAllGroups();
            runtime.OnRestore(setmgr.GetReader("runtime"));

            config.CheckVariableConfiguration(msgbus);

            XmlGraphStorage c = new XmlGraphStorage(runtime, programFile);
            graph = c.Restore();
            // On a failed load, the runtime and bus are disposed here because Run, which would
            // otherwise dispose them, is never called.
            if (graph == null)
            {
                CON.ERRL(Properties.Resources.ProgramLoadingFailed);
                CON.ERRL("\t" + programFile);
                runtime.Dispose();
                msgbus.Dispose();
                return false;
            }
            // Activations stay blocked until Run, so no node works while the super inputs are
            // still being filled.
            graph.BlockActivations = true;

            graph.StartLife += this.graph_StartLife;
            graph.Death += this.graph_Death;
            graph.FlagChanged += this.graph_FlagChanged;


            TransferSuperInput();
            return true;
        }

        private bool CheckBasePath()
        {
            basePath = ss.SystemPath;
            if (!Directory.Exists(basePath))
            {
                CON.ERRL(Properties.Resources.BasePath_NotExists);
                CON.ERRL("\t" + basePath);
                return false;
            }
            return true;
        }

        private bool CheckUserPath()
        {
            userPath = ss.WorkspacePath;
            if (!Directory.Exists(userPath))
            {
                CON.ERRL(Properties.Resources.UserPath_NotExists);
                CON.ERRL("\t" + userPath);
                return false;
            }
            return true;
        }

        private bool CheckFile()
        {
            programFile = ss.StartupFile;
            if (!File.Exists(programFile))
            {
                CON.WL(Properties.Resources.FileNotFound);
                CON.WL("\t" + programFile);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Copies command-line -input values into super input ports that are unconnected and whose
        /// SuperName matches an input name. A throwaway NOutTest node's string output "out" is used
        /// as a probe: IsConnectableTo reports the type the port accepts from it, and the string
        /// value is converted to that type. A conversion error is printed, with the full exception
        /// only under -verbose, and sets the port's token to Invalid. Ports that are connected,
        /// unmatched or not connectable keep their token.
        /// </summary>
        private void TransferSuperInput()
        {
            var nodeDummy = new NOutTest();
            var portDummy = nodeDummy["out"];
            var supTokens = ss.SuperInputs;
            foreach (InPort sip in graph.SuperInPorts)
            {
                if (!sip.IsConnected() && supTokens.ContainsKey(sip.SuperName) && sip.IsConnectableTo(portDummy, out Type t))
                {
                    try
                    {
                        var conv = DataTypeTools.DoConversion(supTokens[sip.SuperName], t);
                        sip.UpdateToken(new Token(conv));
                    }
                    catch (Exception ex)
                    {
                        CON.ERR("Input '" + sip.SuperName + "' Transfer Error: ");
                        if (ss.LogVerbose)
                            CON.ERRL(ex.ToString());
                        else
                            CON.ERRL(ex.Message);
                        sip.UpdateToken(new Token(TokenState.Invalid));
                    }
                }
            }

        }

        /// <summary>
        /// Only the first StartLife resets exitFlag; the started flag is never cleared, so later
        /// starts leave it as it is.
        /// </summary>
        private void graph_StartLife(object sender, EventArgs e)
        {
            if (!started)
            {
                this.exitFlag = false;
                started = true;
            }
        }

        /// <summary>
        /// Under DEATH, the run ends when the graph dies; the other criteria ignore this event.
        /// </summary>
        private void graph_Death(object sender, EventArgs e)
        {
            if (ss.ExitCriteria == ExitCriteria.DEATH)
            {
                Stop();
            }
        }

        /// <summary>
        /// Every flag change is printed unless NoUI is set. Only the flag named by ExitFlagName can
        /// stop the run, and only when its new state matches the criterion; for example, FLAG_VALID
        /// stops on Valid and ignores Invalid.
        /// </summary>
        private void graph_FlagChanged(object sender, GraphFlagChangedEventArgs e)
        {
            if (!ss.NoUI)
                CON.WL("Flag changed: " + e.Name + " = " + Enum.GetName(typeof(TokenState), e.State));
            if (!e.Name.Equals(this.ss.ExitFlagName))
                return;
            if (ss.ExitCriteria == ExitCriteria.FLAG_VALID && e.State == TokenState.Valid)
                this.Stop();
            else if (ss.ExitCriteria == ExitCriteria.FLAG_INVALID && e.State == TokenState.Invalid)
                this.Stop();
            else if (ss.ExitCriteria == ExitCriteria.FLAG_NOT_SET && e.State == TokenState.NotSet)
                this.Stop();
        }

        /// <summary>
        /// Blocks activations, disposes the graph and detaches it from the runtime, then signals
        /// the handle last, so Run continues only after the graph is gone.
        /// </summary>
        private void Stop()
        {
            if (!ss.NoUI)
                CON.WL(Properties.Resources.ShuttingDown);
            this.graph.BlockActivations = true;
            this.exitFlag = true;
            this.graph.Dispose();
            this.runtime.Children.Remove(this.graph);
            this.graph = null;
            if (!ss.NoUI)
            {
                CON.WL(Properties.Resources.Finished);
                CON.Footer();
            }
            exitEventHandle.Set();
        }

        public void Run()
        {
            // Removes the block set in Initialize before starting the nodes; Run then stays in
            // WaitOne until Stop signals.
            this.graph.BlockActivations = false;
            this.graph.ActivateNodes();
            if (!this.exitFlag)
                this.exitEventHandle.WaitOne();
            // The threads of the runtime and the message bus keep the process alive until they
            // are disposed.
            this.runtime.Dispose();
            this.msgbus.Dispose();
        }
    }

    /// <summary>
    /// Minimal node with one string output port named "out", used only as the probe port in
    /// TransferSuperInput; Work does nothing.
    /// </summary>
    class NOutTest : Node
    {
        internal NOutTest()
        {
            new OutPort(this, "out", typeof(String));
        }

        public override void Work()
        {
        }
    }
}
