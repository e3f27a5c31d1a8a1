/*
 * Keeps a graph of nodes under a runtime and tracks when the graph as a whole becomes active and
 * idle. When a node is added, the graph subscribes to that node's BeforeActivation and
 * AfterActivation events, and it unsubscribes again on removal. A locked counter of running nodes
 * drives StartLife when the first node starts and Death when the last one finishes. Connection
 * changes mark the graph Dirty and are forwarded through ConnectionAffected. Attached extensions
 * are handed to the optional GraphStorage so their saved state can be restored. Addresses are
 * built by walking up the parent chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaNor.Model;
using SoltaNor.Remoting;

namespace SoltaNor.Core
{
    public class Graph : HierarchyObject<IRuntime, IGraph, INode>, IGraph, IRemoteGraph
    {
        /// <summary>
        /// Static, so one trace source is shared by every Graph instance; GraphTraceSource and
        /// LocalTrace both return it.
        /// </summary>
        private static readonly System.Diagnostics.TraceSource traceSource = new System.Diagnostics.TraceSource("Graph");
        /// <summary>
        /// Number of nodes that have raised BeforeActivation but not yet AfterActivation; it is
        /// read and written only under activeNodeLock, and zero means the graph is idle.
        /// </summary>
        private int activeNodes = 0;
        private readonly object activeNodeLock = new object();
        /// <summary>
        /// Optional storage; when set, AttachExtension asks it to restore the state of each
        /// extension right after a successful attach.
        /// </summary>
        private IGraphStorage storage = null;

        #region Events

        /// <summary>
        /// Wird nach jeder Verbindungsoperation ausgelöst. Dies umfasst Hinzufügen und Löschen.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> ConnectionAffected;

        /// <summary>
        /// Erzeugung mindestens eines Tokens in diesem Graph.
        /// </summary>
        public event EventHandler StartLife;

        /// <summary>
        /// Tod aller Token des Graps, zum Beispiel am Ende der Aktivierung.
        /// </summary>
        public event EventHandler Death;

        /// <summary>
        /// Event powerd property <c>FlagChanged</c>
        /// </summary>
        public event EventHandler<GraphFlagChangedEventArgs> FlagChanged;

        #endregion Events

        #region node and link management

        /// <summary>
        /// Name used when none is given, taken from the localized resources.
        /// </summary>
        protected override string NameDefaultValue 
        {
            get { return SoltaNor.Properties.Resources.Graph_Name_Default; }
        }

        /// <summary>
        /// Alle Nodes, die IsActivationRequired == true haben, werden aktiviert.
        /// Diese Funktion ist für die Design-Oberfläche interessant, nicht um die Executionengine nach einer Aktivierung 
        /// "per Hand zu bedienen".
        /// </summary>
        public void ActivateNodes()
        {
            // Nodes-Collection umkopieren wegen 'enumeration modified' Fehlern
            INode[] nodesToActivate = this.ToArray();
            foreach (INode currentNode in nodesToActivate)
            {
                // Nodes whose IsActivationRequired is false are left alone.
                if (currentNode.IsActivationRequired)
                    currentNode.Activate();
            }
        }

        /// <summary>
        /// ... hemmt die Activierung der Nodes, auch wenn IsActivationRequired() von diesen auf true steht.
        /// </summary>
        public bool BlockActivations { get; set; }

        /// <summary>
        /// Tritt auf, wann immer sich Verbindungen von oder zu Nodes innerhalb des Parentstems von 
        /// SoltaNor.Core.Graph ändern.
        /// </summary>
        /// <param name="iP">InPort</param>
        /// <param name="oP">OutPort</param>
        /// <param name="typ">Typ der Operation</param>
        public void OnConnectionAffected(InPort iP, OutPort oP, ConnectionEventTyp typ)
        {
            // Dirty is set before listeners run, so handlers already see the graph as modified.
            Dirty = true;
            if (ConnectionAffected != null)
            {
                ConnectionAffected(this, new ConnectionEventArgs(iP, oP, typ));
            }
        }

        /// <summary>
        /// The activation hooks added here feed the active-node counter, and OnChildRemoved removes
        /// them again.
        /// </summary>
        protected override void OnChildAdded(INode childToAdd)
        {
            base.OnChildAdded(childToAdd);
            childToAdd.BeforeActivation += Node_BeforeActivation;
            childToAdd.AfterActivation += Node_AfterActivation;
            TraceVerbose(301, Properties.Resources.Graph_NodeAdded + "\n" + this.Format() + "\n" + childToAdd.Format());
        }

        /// <summary>
        /// Isolate is only called when the base allows the removal; if the base refuses, the node
        /// is untouched and false is returned.
        /// </summary>
        protected override bool BeforeRemoveChild(INode childToRemove)
        {
            bool tmp = base.BeforeRemoveChild(childToRemove);
            if (tmp)
            {
                childToRemove.Isolate();
            }
            return tmp;
        }

        protected override void OnChildRemoved(INode childToRemove)
        {
            // The handlers are detached first, so a removed node's later activations can no longer
            // change activeNodes or fire StartLife and Death on this graph.
            childToRemove.BeforeActivation -= Node_BeforeActivation;
            childToRemove.AfterActivation -= Node_AfterActivation;

            // during shutdown or in a unittest the graph doesn't have a runtime instance
            // in these cases the following trace would cause a NullReferenceException 
            if(Parent!=null)
                TraceVerbose(302, Properties.Resources.Graph_NodeRemoved + "\n" + this.Format() + "\n" + childToRemove.Format());

            // The base removal runs last, after the unsubscribe and the trace.
            base.OnChildRemoved(childToRemove);
        }

        /// <summary>
        /// Iterator method wich returns all super input ports of all child nodes
        /// </summary>
        public IEnumerable<InPort> SuperInPorts
        {
            get
            {
                // Lazy iterator: Children is walked anew on each enumeration, so the ports
                // returned reflect the nodes present at that moment.
                foreach (INode node in Children)
                {
                    foreach (InPort inPort in ((IParent<INode, IPort>)node).GetChildrenByType<InPort>())
                    {
                        if (inPort.IsSuperPort)
                            yield return inPort;
                    }
                }
            }
        }
        
        /// <summary>
        /// Iterator method wich returns all super output ports of all child nodes
        /// </summary>
        public IEnumerable<OutPort> SuperOutPorts
        {
            get
            {
                foreach (INode node in Children)
                {
                    foreach (OutPort outPort in node.GetChildrenByType<OutPort>())
                    {
                        if (outPort.IsSuperPort)
                            yield return outPort;
                    }
                }
            }
        }
        #endregion node and link management

        #region graph extensions

        /// <summary>
        /// Zustände aller Flag-Nodes und Flag-Extensions dieses Graphen
        /// </summary>
        public IDictionary<string, TokenState> GraphStateFlags
        {
            get
            {
                // A new dictionary is built on each read. Node flags are added first and extension
                // flags second, so an extension whose FlagName equals a node's FlagName overwrites
                // that node's entry.
                Dictionary<string, TokenState> tmp = new Dictionary<string, TokenState>();
                IFlag flag;
                foreach(INode node in Children)
                {
                    if(node is IFlag)
                    {
                        flag = (IFlag)node;
                        tmp[flag.FlagName] = flag.FlagState;
                    }
                }
                IFlag extension;
                foreach(IExtension<IGraph> tmpExt in GetAllExtensions())
                {
                    if(tmpExt is IFlag)
                    {
                        extension = (IFlag)tmpExt;
                        tmp[extension.FlagName] = extension.FlagState;
                    }
                }
                return tmp;
            }
        }

        IDictionary<string, RemoteTokenState> IRemoteGraph.GraphStateFlags
        {
            // Converts each TokenState with Token.ToRemote into a separate dictionary, so callers
            // get a snapshot rather than a live view.
            get { return GraphStateFlags.ToDictionary(f => f.Key, f => Token.ToRemote(f.Value)); }
        }

        IRemoteNode[] IRemoteGraph.Nodes
        {
            // Only children that implement IRemoteNode are included, copied into a new array.
            get { return Children.OfType<IRemoteNode>().ToArray(); }
        }

        /// <summary>
        /// work function to provide <c>GraphFlagChanged</c> functionality
        /// </summary>
        /// <param name="flag">IFlag</param>
        public void NotifyGraphFlagChanged(IFlag flag)
        {
            // The event args are created even when no handler is subscribed.
            GraphFlagChangedEventArgs eventArgs = new GraphFlagChangedEventArgs(flag);
            if (FlagChanged != null)
                FlagChanged(this, eventArgs);
        }

        #endregion graph extensions

        #region addressing

        public string GetAddress()
        {
            // Without a runtime, a graph named Main gets the address \NoRuntime\Main; with a
            // runtime whose address is R, it gets R\Main.
            if (Parent == null)
                return @"\NoRuntime\" + Name;
            else
                return Parent.GetAddress() + @"\" + Name;
        }
       
        #endregion addressing

        #region persistence

        /// <summary>
        /// Das Runtime-Objekt, in der dieser Graf eingebunden ist.
        /// </summary>
        public IRuntime Runtime
        {
            get { return Parent; }
        }

        public IGraphStorage GraphStorage
        {
            get { return storage; }
            set { storage = value; }
        }
                
        #endregion

        /// <summary>
        /// Delegates to AddChildWithId with the id the caller supplies, so the usual child-added
        /// handling still applies.
        /// </summary>
        public void AddNodeWithId(INode node, int id)
        {
            AddChildWithId(node, id);
        }

        #region object settings

        public override void AttachExtension(IExtension<IGraph> extension)
        {
            if (extension == null)
                throw new ArgumentNullException("extension");

            // An ArgumentException from the base is treated as an id collision: a warning goes to
            // the runtime's message bus, then a new ArgumentException naming the id is thrown with
            // the original as its inner exception.
            try
            {
                base.AttachExtension(extension);
            }
            catch (ArgumentException e)
            {
                Parent.MsgBus.SendWarning(320, Properties.Resources.Graph_DoubleExtensionID + "\n" + this.Format() + "\n" + extension.Format());
                throw new ArgumentException(Properties.Resources.ExtensionIdCollision + " (" + extension.Id + ")", "extension", e);
            }

            TraceVerbose(305, Properties.Resources.Graph_ExtensionAttached + "\n" + this.Format() + "\n" + extension.Format());

            // Storage is asked to restore the extension only after it has been attached without
            // error.
            if (storage != null)
                storage.RestoreGraphExtension(this, extension);
        }

        public override void DetachExtension(IExtension<IGraph> extension)
        {
            base.DetachExtension(extension);
            // The trace only runs when there is a runtime, as in OnChildRemoved.
            if (Parent != null)
                TraceVerbose(306, Properties.Resources.Graph_ExtensionDetached + "\n" + this.Format() + "\n" + extension.Format());
        }
        #endregion node settings

        #region event listeners

        /// <summary>
        /// Raises StartLife only on the 0 to 1 transition of the counter. The test result is
        /// captured inside the lock and the event is raised outside it.
        /// </summary>
        private void Node_BeforeActivation(object sender, EventArgs e)
        {
            bool startLifeCondition;
            lock (activeNodeLock)
            {
                activeNodes++;
                startLifeCondition = (activeNodes == 1);
            }
            if (startLifeCondition)
            {
                TraceVerbose(303, Properties.Resources.Graph_StartLife_Message + "\n" + Properties.Resources.Graph + ": " + ToString());
                if (StartLife != null)
                    StartLife(this, e);
            }
        }

        /// <summary>
        /// Raises Death only when the counter drops back to 0. For example, if nodes A and B start,
        /// the count goes 1 (StartLife) then 2; when both finish it goes 1 then 0 (Death).
        /// </summary>
        private void Node_AfterActivation(object sender, EventArgs e)
        {
            bool deathCondition;
            lock (activeNodeLock)
            {
                activeNodes--;
                deathCondition = (activeNodes == 0);
            }
            if (deathCondition)
            {
                TraceVerbose(304, Properties.Resources.Graph_Death_Message + "\n" + Properties.Resources.Graph + ": " + ToString());
                if (Death != null)
                    Death(this, e);
            }
        }

        #endregion

        public override string ToString()
        {
            // For a graph Main without a runtime this gives \NoRuntime\Main 'Main'.
            return GetAddress() + " '" + Name + "'";
        }

        #region ITraceSource implementation

        public static System.Diagnostics.TraceSource GraphTraceSource
        {
            get { return traceSource; }
        }

        protected override System.Diagnostics.TraceSource LocalTrace
        {
            get { return traceSource; }
        }

        #endregion ITraceSource implementation

    }
}
