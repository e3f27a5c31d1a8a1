using System;
using System.Diagnostics;
using System.Linq;
using SoltaNor.Persistence;
using SoltaNor.Properties;
using SoltaNor.Model;
using SoltaNor.Remoting;

namespace SoltaNor.Core
{
    /// <summary>
    /// Base implementation of the IRuntime interface.
    /// </summary>
    public class Runtime : ParentObject<IRuntime, IGraph>, IRuntime, IRemoteRuntime
    {
        private static readonly TraceSource traceSource = new TraceSource("Runtime");
        private readonly IConfiguration configuration;

        private NodeFactory nodeLoader;
        private readonly IThreadManager threadManager;
        private readonly MessageBus messageBus;

        /// <summary>
        /// Raised when a graph was affected.
        /// </summary>
        public event EventHandler<GraphEventArgs> GraphAffected;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="configuration">Global configuration to use.</param>
        /// <param name="messageBus">MessageBus to use.</param>
        public Runtime(IConfiguration configuration, MessageBus messageBus)
        {
            // The runtime assigns child graph ids automatically.
            AutoChildId = true;

            // Set before the argument checks; a null argument still throws before anything else is
            // built.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            if (messageBus == null)
            {
                throw new ArgumentNullException("messageBus");
            }

            this.configuration = configuration;
            this.messageBus = messageBus;
            Name = Resources.Runtime_DefaultName;
            // Name must be set first because the address is built from it.
            TraceVerbose(211, Resources.Runtime_StartInit + "\nAddress: " + GetAddress());
            TraceVerbose(212, Resources.Runtime_ConfigLoaded);

            // The thread manager starts its dedicated thread here, so the runtime must be disposed
            // to stop it.
            threadManager = new PoolThreadManager(this);
            threadManager.UseMultiThreading = true;
            TraceVerbose(213, Resources.Runtime_DefaultThreadManagerInitialized);

            nodeLoader = new NodeFactory(this);
            TraceVerbose(214, Resources.Runtime_NodeFactoryInitialized);

            TraceVerbose(215, Resources.Runtime_EndInit);
        }

        protected override int IdDefaultValue
        {
            get
            {
                return 0;
            }
        }
        protected override string NameDefaultValue
        {
            get
            {
                return Resources.Runtime_Name_Default;
            }
        }

        /// <summary>
        /// Get or set the NodeFactory to load NodeTypes from assemblies.
        /// </summary>
        public NodeFactory NodeFactory
        {
            get { return nodeLoader; }
            set { nodeLoader = value; }
        }

        /// <summary>
        /// Gets the IThreadManager to use.
        /// </summary>
        public IThreadManager ThreadManager
        {
            get { return threadManager; }
        }

        /// <summary>
        /// Gets the MessageBus to use.
        /// </summary>
        public MessageBus MsgBus
        {
            get { return messageBus; }
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        public IConfiguration Configuration
        {
            get { return configuration; }
        }
               
        IRemoteGraph[] IRemoteRuntime.Graphs
        {
            get { return Children.OfType<IRemoteGraph>().ToArray(); }
        }

        int IRemoteRuntime.CountGraphs
        {
            get { return Children.Count; }
        }

        /// <summary>
        /// Called after adding a child.
        /// </summary>
        /// <param name="childToAdd">The child.</param>
        protected override void OnChildAdded(IGraph childToAdd)
        {
            base.OnChildAdded(childToAdd);
            TraceVerbose(216, Resources.Runtime_GraphAdded + "\n" + LogTools.Format(childToAdd));
            OnGraphAffected(new GraphEventArgs(this, childToAdd, Affection.Added));
        }

        /// <summary>
        /// Called after removing a child.
        /// </summary>
        /// <param name="childToRemove">The child.</param>
        protected override void OnChildRemoved(IGraph childToRemove)
        {
            base.OnChildRemoved(childToRemove);
            TraceVerbose(217, Resources.Runtime_GraphRemoved + "\n" + LogTools.Format(childToRemove));
            OnGraphAffected(new GraphEventArgs(this, childToRemove, Affection.Removed));
        }

        /// <summary>
        /// Called after a graph was affect.
        /// </summary>
        /// <param name="e">Arguments for change the event.</param>
        public void OnGraphAffected(GraphEventArgs e)
        {
            if (GraphAffected != null)
            {
                GraphAffected(this, e);
            }
        }

        /// <summary>
        /// Gets the runtime address.
        /// </summary>
        public string GetAddress()
        {
            // E.g. a runtime named "Main" has the address "\Main".
            return "\\" + Name;
        }

        /// <summary>
        /// Saves properties.
        /// </summary>
        /// <param name="pw">PropertyWriter to store properties.</param>
        public override void OnStore(IPropertyWriter pw)
        {
            // Restore reads the same participants in reverse order of store; keep both lists in
            // sync when adding one.
            base.OnStore(pw);
            threadManager.OnStore(pw);
            configuration.OnStore(pw);
            messageBus.OnStore(pw);
        }

        /// <summary>
        /// Restores properties.
        /// </summary>
        /// <param name="pr">PropertyReader to read variables from.</param>
        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            messageBus.OnRestore(pr);
            configuration.OnRestore(pr);
            threadManager.OnRestore(pr);
        }

        /// <summary>
        /// Called when this Runtime is disposing.
        /// </summary>
        protected override void OnDisposing()
        {
            // Stops the single-thread worker before the base class disposes its children.
            if (threadManager != null)
            {
                threadManager.Dispose();
            }

            base.OnDisposing();
        }

        /// <summary>
        /// Gets the trace source for all runtime implementations.
        /// </summary>
        public static TraceSource RuntimeTraceSource
        {
            get
            {
                return traceSource;
            }
        }

        /// <summary>
        /// Gets the local runtime trace.
        /// </summary>
        protected override TraceSource LocalTrace
        {
            get { return traceSource; }
        }
    }
}
