/*
 * Runs a Windows Forms message loop on a background thread and hands that loop's
 * SynchronizationContext to the graph runtime. The first NAppMsgLoop constructed starts the loop,
 * and a one-shot timer inside the loop stores the loop's context in a static field. Each node's
 * Work then installs that context as the thread manager's external context and fires a control
 * trigger. When the last instance is disposed, the loop is ended and the static state is reset so
 * that a later instance starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Persistence;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
    [StaticNodeInfo(typeof(NAppMsgLoop), "GetNodeInfo")]
    public class NAppMsgLoop : Node
    {
        /// <summary>
        /// Live nodes across all graphs; the count decides when the shared loop is started (first
        /// add) and ended (last remove).
        /// </summary>
        private static readonly List<NAppMsgLoop> instances = new List<NAppMsgLoop>();
        /// <summary>
        /// Null until the timer has fired inside the running loop; Work does nothing while it is
        /// null.
        /// </summary>
        private static SynchronizationContext context = null;
        private readonly OutPort triggerOP;
        private bool threadManagerInitialized = false;

        #region Static Methodes

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Resources.NMessageLoop_Caption,
                Resources.Group_Basis,
                Resources.NMessageLoop_Description);
        }

        private static ApplicationContext appContext;

        private static void InitializeSyncContext()
        {
            if (context != null)
                return;

            // Im neuen Thread Application.Run- Programm starten
            Thread t = new Thread(new ThreadStart(delegate()
            {
                // The timer ticks only once Application.Run is pumping messages, so
                // SynchronizationContext.Current read in the handler is the loop's own context.
                // Disabling the timer in the handler makes it fire only once.
                System.Windows.Forms.Timer initTimer = new System.Windows.Forms.Timer();
                initTimer.Tick += delegate(object o, EventArgs ea)
                {
                    // Context aus neuem Thread holen
                    context = SynchronizationContext.Current;
                    initTimer.Enabled = false;
                    System.Console.WriteLine("## Init Context");
                };
                initTimer.Interval = 1;
                initTimer.Enabled = true;

                appContext = new ApplicationContext();
                Application.Run(appContext);
            }));
            // Under Mono, ExitThread called from another thread does not end this loop; as a
            // background thread it does not keep the program running after its last window.
            t.IsBackground = true;
            t.Start();
        }

        private static void EndSyncContext(IGraph graph)
        {
            if (context == null)
                return; // Context war nicht gestartet

            if (graph != null && graph.Runtime != null)
                graph.Runtime.ThreadManager.ExternalSynchronizationContext = null;

            appContext.ExitThread();
            context = null;
            appContext = null;
            System.Console.WriteLine("## End Context");
        }

        #endregion

        public override bool IsActivationRequired
        {
            get
            {
                // True until a Work call has found the context and published it; a Work call that
                // finds no context leaves it true.
                return !threadManagerInitialized;
            }
        }

        public NAppMsgLoop()
        {
            if (instances.Count == 0)
                InitializeSyncContext();

            instances.Add(this);

            this.triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        public override void Work()
        {
            if (context == null)
                return; // Main Context not initialized

            // Context wird nur geändert, falls er nicht vorher durch den visuellen Host
            // gesetzt wurde
            if (!(Graph.Runtime.ThreadManager.ExternalSynchronizationContext is WindowsFormsSynchronizationContext))
                Graph.Runtime.ThreadManager.ExternalSynchronizationContext = context;

            // The trigger goes out only after the external context has been set, so downstream
            // nodes run with the context in place.
            triggerOP.UpdateToken(ControlTrigger.Instance);

            threadManagerInitialized = true;
        }

        protected override void OnDisposing()
        {
            instances.Remove(this);
            // Only the last disposed instance ends the loop, because every instance shares it.
            if (instances.Count == 0)
                EndSyncContext(Graph);

            base.OnDisposing();
        }
    }
}
