using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Properties;
using SoltaNor.Remoting;

namespace SoltaNor.Core
{
    /// <summary>
    ///   Basisklasse für alle Knoten (einfache und Subgraphen werden hierauf aufbauen)
    /// </summary>
    public abstract class Node : HierarchyObject<IGraph, INode, IPort>, INode, IRemoteNode
    {
        /// <summary>
        /// Nodes start multi-threaded; setting IsParallelizable to false forces Synchron, and the
        /// Parallelizing setter then rejects any other mode.
        /// </summary>
        private const Parallelizing DEFAULT_PARALLELIZING = Parallelizing.MultiThreaded;

        /// <summary>
        /// Shared by all nodes and used without a lock. It only makes task names distinct, such as
        /// a node address followed by "_48213", so a clash yields only a repeated name.
        /// </summary>
        private static readonly Random rand = new Random(DateTime.Now.Millisecond);
        private readonly Dictionary<string, string> commands;
        private readonly object instanceLock = new object();

        /// <summary>
        /// Set under instanceLock in ActivationPhase1 and cleared under it when ActivationPhase2 ends
        /// the chain; a rerun keeps it set.
        /// While it is true, further Activate calls are refused by CheckPreventions.
        /// </summary>
        private volatile bool active;
        private volatile bool reactivate;
        /// <summary>
        /// True only during a run that consumed a Reactivate request. It is cleared again before
        /// the follow-up decision.
        /// </summary>
        private volatile bool wasReactivated;
        /// <summary>
        /// Separate from active: it stays true across a chain of reactivations, so BeforeActivation
        /// fires once at the start and AfterActivation fires once when the chain ends.
        /// </summary>
        private volatile bool activeForEvents;
        private volatile bool isAborted;
        private bool parallelizable = true;
        private volatile Parallelizing parallelizing = DEFAULT_PARALLELIZING;
        private Thread usingThread;
        private List<EventHandler> beforeActivationHandler;
        private List<EventHandler> beforeReactivationHandler;
        private List<EventHandler> afterActivationHandler;

        private static readonly TraceSource traceSource = new TraceSource("Node");

        /// <summary>
        ///   Standardkonstruktor
        /// </summary>
        protected Node()
        {
            commands = new Dictionary<string, string>();
            // Runs in the base constructor, before any derived constructor body. Declarative ports
            // therefore exist before subclasses add ports of their own.
            LoadDeclarativePorts();
        }

        /// <summary>
        ///   Arbeitsfunktion des Knotens, wird bei jeder Aktivierung ausgeführt.
        /// </summary>
        public abstract void Work();

        /// <summary>
        /// Tritt auf bevor der Knoten aktiviert wird und bevor der eventuell daraus resultierende Reaktivierungs-Zyklus beginnt.
        /// </summary>
        public event EventHandler BeforeActivation
        {
            add
            {
                // The handler list is created lazily and set back to null when empty, so the raise
                // methods test for null instead of Count.
                if (beforeActivationHandler == null) { beforeActivationHandler = new List<EventHandler>(); }
                
                beforeActivationHandler.Add(value);
            }
            remove
            {
                beforeActivationHandler.Remove(value);
                // Remove is called without a null check. Removing a handler when none was ever
                // added throws a NullReferenceException.
                if (beforeActivationHandler.Count == 0) { beforeActivationHandler = null; }
            }
        }

        /// <summary>
        /// Sollte alle Listener über den Zeitpunkt der Aktivierung informieren.
        /// </summary>
        protected void OnBeforeActivation()
        {
            // Handlers run synchronously on the calling thread, in the order they were added. An
            // exception from one handler stops the rest and reaches the caller of Activate.
            if (beforeActivationHandler != null)
            {
                foreach (EventHandler handler in beforeActivationHandler.ToArray())
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tritt auf bei der Reaktivierung des Knotens, also wenn die <see cref="Activate"/>-Methode aufgerufen wird (idR durch einen der Vorgängerknoten auf dem Ausgabepfad), während der Knoten noch aktiv ist.
        /// </summary>
        public event EventHandler BeforeReactivation
        {
            add
            {
                if (beforeReactivationHandler == null) { beforeReactivationHandler = new List<EventHandler>(); }

                beforeReactivationHandler.Add(value);
            }
            remove
            {
                beforeReactivationHandler.Remove(value);
                if (beforeReactivationHandler.Count == 0) { beforeReactivationHandler = null; }
            }
        }

        /// <summary>
        /// Sollte alle Listener über den Zeitpunkt der Reaktivierung informieren.
        /// </summary>
        protected void OnBeforeReactivation()
        {
            if (beforeReactivationHandler != null)
            {
                foreach (EventHandler handler in beforeReactivationHandler.ToArray())
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Tritt auf nachdem die Aktivierung des Knotens abgeschlossen ist, d.h. nachdem die <see cref="Work"/>-Method aufgerufen wurde, sämtliche Ausgabewerte berechnet und gesetzt wurden (Fire aufgerufen) und sämtliche folgenden Knoten auf dem Datenpfad aktiviert wurden. Der ausgelöste Vorgang gilt damit als abgeschlossen.
        /// </summary>
        public event EventHandler AfterActivation
        {
            add
            {
                if (afterActivationHandler == null) { afterActivationHandler = new List<EventHandler>(); }

                afterActivationHandler.Add(value);
            }
            remove
            {
                afterActivationHandler.Remove(value);
                if (afterActivationHandler.Count == 0) { afterActivationHandler = null; }
            }
        }

        /// <summary>
        /// Sollte alle Listener über den Abschluss der Aktivierung informieren.
        /// </summary>
        protected void OnAfterActivation()
        {
            if (afterActivationHandler != null)
            {
                // A copy, as a handler may detach handlers (the Death of a graph that disposes it).
                foreach (EventHandler handler in afterActivationHandler.ToArray())
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        ///   Lädt alle deklarativen Ports (über Eigenschaften oder Member-Variablen)
        /// </summary>
        private void LoadDeclarativePorts()
        {
            // GetProperties and GetFields return only public members, so non-public members marked
            // with the attributes never become ports.
            PropertyInfo[] properties = GetType().GetProperties();

            foreach (PropertyInfo property in properties)
            {
                // Properties marked for in-ports need a setter, because the extension writes
                // incoming values into them. A read-only property is skipped silently.
                if (Attribute.IsDefined(property, typeof(InPortInfoAttribute)) && property.CanWrite)
                {
                    InPortInfoAttribute inPort = (InPortInfoAttribute)Attribute.GetCustomAttribute(property, typeof(InPortInfoAttribute));
                    InPort inPortO = new InPort(this, inPort.Name, new[] { property.PropertyType });
                    inPortO.AttachExtension(new PropertyInPortExt(property));
                }
            }

            // Public instance fields that are not readonly can become ports. A field of type
            // OutPortHandler becomes an out-port and can never become an in-port, even if it also
            // carries InPortInfoAttribute.
            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo field in fields)
            {
                if (Attribute.IsDefined(field, typeof(InPortInfoAttribute)) && !field.IsStatic && field.IsPublic && !field.IsInitOnly && field.FieldType != typeof(OutPortHandler))
                {
                    InPortInfoAttribute inPort = (InPortInfoAttribute)Attribute.GetCustomAttribute(field, typeof(InPortInfoAttribute));
                    InPort inPortO = new InPort(this, inPort.Name, new[] { field.FieldType });
                    inPortO.AttachExtension(new FieldInPortExt(field));
                    Console.WriteLine("FieldInPort: " + field.Name);
                }
            }

            foreach (FieldInfo field in fields)
            {
                // An out-port takes its data type from the attribute, not from the field, because
                // the field holds the OutPortHandler delegate.
                if (Attribute.IsDefined(field, typeof(OutPortInfoAttribute)) && !field.IsStatic && field.IsPublic && !field.IsInitOnly && field.FieldType == typeof(OutPortHandler))
                {
                    OutPortInfoAttribute outPort = (OutPortInfoAttribute)Attribute.GetCustomAttribute(field, typeof(OutPortInfoAttribute));
                    OutPort outPortO = new OutPort(this, outPort.Name, outPort.DataType);
                    outPortO.AttachExtension(new DelegateOutPortExt(field));
                }
            }
        }

        /// <summary>
        ///   Prüft, ob der Knoten aktiviert werden darf.
        /// </summary>
        /// <returns>true, wenn der Knoten nicht aktiv ist, zu einer Laufzeitumgebung gehört und nicht verworfen wurde.</returns>
        private bool CheckPreventions(bool rerun)
        {
            // Called only while holding instanceLock, so checking active and setting it act as one
            // step. Two concurrent Activate calls therefore cannot both start Work. A rerun holds
            // the claim of the run before it.
            return (rerun || !active) && Parent != null && Parent.Runtime != null && !IsDisposed;
        }

        /// <summary>
        ///   Erste Phase der Aktivierung, ausgelöst von einem der Eingabeports (AnkommendeMarke())
        /// </summary>
        private void ActivationPhase1(bool rerun = false)
        {
            bool preventionsSucceeded;
            // Only the claim of the active flag is locked. The event raising and dispatching below
            // run outside the lock.
            lock (instanceLock)
            {
                preventionsSucceeded = CheckPreventions(rerun);
                if (preventionsSucceeded) { active = true; }
            }
            if (preventionsSucceeded)
            {
                #region Eventhandler (BeforeActivation)
                // BeforeActivation fires only at the start of a chain. A reactivation re-enters
                // here with activeForEvents still true, so it does not raise the event again.
                if (!activeForEvents)
                {
                    OnBeforeActivation();
                    activeForEvents = true;
                }
                #endregion

                // Synchron runs Work on the caller's thread, so Activate returns only after the
                // whole downstream cascade. The other two modes hand the work to the ThreadManager
                // and return at once.
                switch (parallelizing)
                {
                    case Parallelizing.Synchron:
                        ActivationPhase2();
                        break;
                    case Parallelizing.MultiThreaded:
                        // The task name is the node address plus a random five-digit suffix, such
                        // as a node address followed by "_48213". This lets several runs of the
                        // same node carry different names.
                        ThreadManager.RunTask(GetAddress() + "_" + rand.Next(10000, 99999), ActivationPhase2);
                        break;
                    case Parallelizing.SingleThreaded:
                        ThreadManager.RunTaskSingleThreaded(GetAddress() + "_" + rand.Next(10000, 99999), ActivationPhase2);
                        break;
                }
            }
        }

        /// <summary>
        ///   Abarbeitung der Arbeitsfunktion (work) mit Berechnungen der Ausgabeports (fire) und Folgeaktivierung von allen Nachfolgern (follow-up)
        /// </summary>
        private void ActivationPhase2()
        {
            // Recorded so that ActiveThread can report it. It is not cleared afterwards, but
            // ActiveThread hides it while active is false.
            usingThread = Thread.CurrentThread;
            // A pending Reactivate request is turned into WasReactivated for this one run, so Work
            // can tell a forced rerun from a normal one.
            if (reactivate)
            {
                reactivate = false;
                wasReactivated = true;
            }

            // Every in-port moves to its next token before Work, so Work sees one consistent set
            // of inputs.
            foreach (InPort inPort in InPorts)
            {
                inPort.PrepareNextToken();
            }
            try
            {
                Work();
            }
            catch (Exception exc)
            {
                if (Parent != null && Parent.Runtime != null)
                {
                    TraceWarning(420, Resources.Node_WorkException + "\n" + Resources.Node + ": " + GetAddress(), exc);
                }
            }
            finally
            {
                // Each successor node is activated once, even if several connections lead to it.
                // The node itself is left out so that a self-loop cannot re-enter while active is
                // still true.
                List<INode> afterInterestedNodes = new List<INode>();
                foreach (OutPort outPort in OutPorts)
                {
                    if (outPort.NeedToFire)
                    {
                        outPort.Fire();
                        if (outPort.ConnectionCount > 0)
                        {
                            foreach (InPort inPort in outPort.ConnectedPorts)
                            {
                                if (!afterInterestedNodes.Contains(inPort.Parent) && inPort.Parent != this)
                                {
                                    afterInterestedNodes.Add(inPort.Parent);
                                }
                            }
                        }
                    }
                }

                // Successors are activated before active is cleared. In Synchron mode this call
                // runs the whole downstream graph inside this finally block.
                foreach (INode node in afterInterestedNodes)
                {
                    node.Activate();
                }

                wasReactivated = false;
                bool rerun;
                // The check for more work and the end of the chain are one step under instanceLock.
                // A rerun keeps active set, so a token seen here is taken by the rerun alone; else
                // active is cleared as the chain ends, and a token that arrives after that is picked
                // up by that arrival's own Activate call, which starts a new chain.
                lock (instanceLock)
                {
                    // Another run is needed if Reactivate was set or an input has a token queued.
                    rerun = IsActivationRequired && Graph != null && Graph.Runtime != null;
                    if (!rerun) { active = false; activeForEvents = false; }
                }

                // The rerun is always dispatched through RunTask, whatever the Parallelizing mode.
                if (rerun)
                {
                    #region Eventhandler (BeforeReactivation)
                    OnBeforeReactivation();
                    #endregion

                    ThreadManager.RunTask(ThreadManager.GetNewTaskId(), () => ActivationPhase1(true));
                }
                else
                {
                    #region Eventhandler (AfterActivation)
                    // Reached only when no rerun is pending. The chain ended under the lock, so
                    // the next activation raises BeforeActivation again.
                    OnAfterActivation();
                    #endregion
                }
            }
        }

        public virtual bool IsActivationRequired
        {
            get
            {
                // A virtual property, so subclasses can add their own reasons to run again.
                if (reactivate) { return true; }

                foreach (InPort port in InPorts)
                {
                    if (port.HasWaitingToken) { return true; }
                }

                return false;
            }
        }

        protected void AddCommand(string caption, string command)
        {
            // The dictionary is keyed by command, not by caption. Registering the same command
            // twice throws ArgumentException.
            commands.Add(command, caption);
        }

        /// <summary>
        ///   Erstes Kriterium der Konvergenz: Reihenfolgeunabhängigkeit
        ///   Zweitens: Gedächtnisfreiheit
        /// </summary>
        /// <returns>Ob der Knoten parallelisierbar ist.</returns>
        public bool IsParallelizable
        {
            get
            {
                return parallelizable;
            }

            // Only lowering is enforced: setting false switches the node to Synchron. Setting true
            // again keeps the current mode.
            protected set
            {
                parallelizable = value;
                if (!parallelizable)
                {
                    Parallelizing = Parallelizing.Synchron;
                }
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Knoten um einen Anschluss erweitert wird.
        /// </summary>
        /// <param name="childToAdd">Der hinzuzufügende Port.</param>
        protected override void OnChildAdded(IPort childToAdd)
        {
            base.OnChildAdded(childToAdd);
            TraceVerbose(401, "Ein Anschluss wurde dem Knoten hinzugefügt.\n"
                + LogTools.Format(this) + "\n" + childToAdd);
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Knoten um einen Anschluss vermindert wird.
        /// </summary>
        /// <param name="childToRemove">Der zu entfernende Port.</param>
        protected override void OnChildRemoved(IPort childToRemove)
        {
            base.OnChildRemoved(childToRemove);
            TraceVerbose(402, "Ein Anschluss wurde von dem Knoten entfernt.\n"
                + LogTools.Format(this) + "\n" + childToRemove);
        }

        /// <summary>
        ///   Eindeutige Anschrift des Knotens (Restwegfindung)
        /// </summary>
        /// <returns>Anschrift</returns>
        public string GetAddress()
        {
            // A node without a graph gets a fixed placeholder prefix, so the address stays
            // non-null and still ends with the node's name.
            if (Parent == null)
            {
                return "\\NoRuntime\\NoGraph\\" + Name;
            }
            return Parent.GetAddress() + "\\" + Name;
        }

        /// <summary>
        ///   Isoliert den Knoten von anderen Knoten (beendet sämtliche Verbindungen von In und OutPorts)
        /// </summary>
        public void Isolate()
        {
            // Out-ports drop all of their connections, while in-ports drop their single one.
            foreach (IPort child in Children)
            {
                if (child is OutPort)
                {
                    ((OutPort)child).DisconnectAll();
                }
                else if (child is InPort)
                {
                    ((InPort)child).Disconnect();
                }
            }
        }

        /// <summary>
        ///   Aktivierung des Knotens
        /// </summary>
        public void Activate()
        {
            // A node without a graph, or one whose graph blocks activations, ignores Activate
            // silently and queues nothing.
            if (Parent == null || Parent.BlockActivations)
            {
                return;
            }
            ActivationPhase1();
        }

        /// <summary>
        /// Erzeugt einen neuen Knoten, der exakt dem hier vorhandenen entspricht.
        /// </summary>
        /// <remarks>
        /// Kopiert werden: Die Persistenzen des Knoten, der Ports (auch OutPort-Werte) und der Extensions.
        /// </remarks> 
        /// <returns>Kopierter Knoten.</returns>
        public INode Duplicate()
        {
            // Persistenz speichern
            Dictionary<string, XmlPropertyStorage> storage = new Dictionary<string, XmlPropertyStorage>();

            // The keys use bracketed prefixes so they cannot clash with one another. Port keys
            // include the port name, so two ports with the same name would make Add throw.
            storage.Add("<Node>", new XmlPropertyStorage());
            OnStore(storage["<Node>"]);

            foreach (IExtension<INode> ext in GetAllExtensions())
            {
                if (!ext.IsUsingStorage) { continue; }
                XmlPropertyStorage xps = new XmlPropertyStorage();
                ext.OnStore(xps);
                storage.Add("<Node_Ext>_" + ext.Id, xps);
            }

            foreach (IPort port in Children)
            {
                XmlPropertyStorage xps = new XmlPropertyStorage();
                port.OnStore(xps);
                storage.Add("<Port>_" + port.Name, xps);

                foreach (IExtension<IPort> ext in port.GetAllExtensions())
                {
                    if (!ext.IsUsingStorage) { continue; }
                    XmlPropertyStorage xpxs = new XmlPropertyStorage();
                    ext.OnStore(xpxs);
                    storage.Add("<Port_Ext>_" + port.Name + "_" + ext.Id, xpxs);
                }
            }

            // The copy is made through the runtime's node factory, so Graph and its Runtime must
            // not be null here.
            INode dupNode = Graph.Runtime.NodeFactory.CreateNodeInstance(GetType());
            // Port defaults are set before the saved state is restored, so the stored values
            // overwrite the defaults and not the other way round.
            dupNode.OnInitPortDefaults();
            dupNode.OnRestore(storage["<Node>"]);

            foreach (IExtension<INode> ext in dupNode.GetAllExtensions())
            {
                string entryName = "<Node_Ext>_" + ext.Id;
                // An extension on the copy that has no saved entry keeps its fresh state instead
                // of failing.
                if (!ext.IsUsingStorage || !storage.ContainsKey(entryName)) { continue; }
                ext.OnRestore(storage[entryName]);
            }

            foreach (IPort port in dupNode.Children)
            {
                string entryName = "<Port>_" + port.Name;
                // Ports are matched by name. A port that exists only on the copy keeps its
                // defaults, and saved ports with no match are ignored.
                if (storage.ContainsKey(entryName)) { port.OnRestore(storage[entryName]); }

                foreach (IExtension<IPort> ext in port.GetAllExtensions())
                {
                    string entryNameN = "<Port_Ext>_" + port.Name + "_" + ext.Id;
                    if (!ext.IsUsingStorage || !storage.ContainsKey(entryNameN)) { continue; }

                    ext.OnRestore(storage[entryNameN]);
                }
            }

            return dupNode;
        }

        /// <summary>
        ///   Zugriffsmethode des Graphen
        /// </summary>
        public IGraph Graph
        {
            get
            {
                return Parent;
            }
        }

        /// <summary>
        /// ThreadManager aus der Graphklasse
        /// </summary>
        public IThreadManager ThreadManager
        {
            get
            {
                // Checks run in this order: a disposed node throws ObjectDisposedException, a node
                // without a graph throws NullReferenceException, and only then is the runtime's
                // manager returned.
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetAddress());
                }

                if (Parent == null)
                {
                    throw new NullReferenceException(Resources.Node_ThreadManagerDiscoveryFailure);
                }
                return Parent.Runtime.ThreadManager;
            }
        }

        #region IParent Implementierung
        /// <summary>
        /// Standardwert der vererbten Eigenschaft Name
        /// </summary>
        protected override string NameDefaultValue
        {
            get { return Resources.Node_Name_Default; }
        }

        #endregion


        /// <summary>
        /// Typbeschriftung
        /// </summary>
        public string TypeCaption
        {
            get
            {
                NodeInfoAttribute k = NodeInfo;
                if (k != null) { return k.Caption; }
                return GetType().FullName;
            }
        }

        /// <summary>
        /// Typgruppe
        /// </summary>
        public string TypeGroup
        {
            get
            {
                NodeInfoAttribute k = NodeInfo;
                if (k != null && k.Group != null) { return k.Group; }
                // Used when there is no NodeInfo or it has no group.
                return "Standard";
            }
        }

        /// <summary>
        /// Typbeschreibung
        /// </summary>
        public string TypeDescription
        {
            get
            {
                NodeInfoAttribute k = NodeInfo;
                if (k != null && k.Description != null) { return k.Description; }
                return "Keine Beschreibung";
            }
        }

        /// <summary>
        /// Die Eingabeports
        /// </summary>
        public IEnumerable<InPort> InPorts
        {
            get
            {
                return this.GetChildrenByType<InPort>();
            }
        }

        /// <summary>
        /// Die Ausgabeports
        /// </summary>
        public IEnumerable<OutPort> OutPorts
        {
            get
            {
                return this.GetChildrenByType<OutPort>();
            }
        }

        IRemoteInPort[] IRemoteNode.InPorts
        {
            get { return InPorts.ToArray<IRemoteInPort>(); }
        }

        IRemoteOutPort[] IRemoteNode.OutPorts
        {
            get { return OutPorts.ToArray<IRemoteOutPort>(); }
        }

        /// <summary>
        /// Liste der Kontextkommandos
        /// </summary>
        public IDictionary<string, string> Commands
        {
            get
            {
                return commands;
            }
        }

        /// <summary>
        /// Metadaten der TypInfo.
        /// </summary>
        public NodeInfoAttribute NodeInfo
        {
            get
            {
                return NodeInfoAttribute.FromNode(GetType());
            }
        }

        /// <summary>
        /// <see cref="Parallelizing"/>; Standard ist: <code>MultiThreaded</code>.
        /// </summary>
        public Parallelizing Parallelizing
        {
            get
            {
                return parallelizing;
            }
            set
            {
                // A node that is not parallelizable accepts only Synchron. OnRestore goes through
                // this setter too, so stored data asking for another mode throws.
                if (!parallelizable && value != Parallelizing.Synchron)
                {
                    throw new InvalidOperationException(Resources.Node_NotParallelizable);
                }
                parallelizing = value;
            }
        }

        /// <summary>
        /// Ob der Knoten aktiv ist, d.h. seine <see cref="Work"/> Methode ausgeführt wird.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return active;
            }
        }

        /// <summary>
        /// Ob eine Reaktivierung herbeigeführt werden soll.
        ///     Die Reaktivierung findet dann direkt nach dem Ende der <see cref="Work"/> Methode statt (sonst nur, wenn mindestens ein <see cref="InPort"/> einen <see cref="InPort.HasWaitingToken">neuen Wert</see> hat).
        /// </summary>
        public bool Reactivate
        {
            get
            {
                return reactivate;
            }
            set
            {
                reactivate = value;
            }
        }

        protected bool WasReactivated
        {
            get
            {
                return wasReactivated;
            }
        }

        /// <summary>
        /// Soll die Thread-Instanz zurückgeben, die gerade in dem Knoten die <see cref="Work"/> Methode durchläuft.
        ///     Sollte der Knoten nicht aktiv sein wird null zurückgegeben.
        /// </summary>
        public Thread ActiveThread
        {
            get
            {
                // Returns null whenever the node is inactive, even though usingThread still refers
                // to the last thread used.
                if (!active) { return null; }
                return usingThread;
            }
        }

        public bool IsWorkAborted
        {
            get
            {
                return isAborted;
            }
            set
            {
                isAborted = value;
            }
        }

        public virtual void OnInitPortDefaults()
        {
        }

        public virtual void OnDefaultCommand()
        {
        }

        public virtual void OnCommand(string command)
        {
        }

        public virtual void OnGraphExtensionAttached(IExtension<IGraph> extension)
        {
        }

        public virtual void OnGraphExtensionDetached(IExtension<IGraph> extension)
        {
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            pw.WritePropertyEnum("parallelizing", Parallelizing);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            Parallelizing = pr.ReadPropertyAsEnum("parallelizing", Parallelizing);
        }

        public override string ToString()
        {
            // Used for logging: the type name, then the Id in brackets, then the name in quotes if
            // there is one.
            return GetType().FullName + "[" + Id + "]" + (Name != null ? " \"" + Name + "\"" : "");
        }

        public int CompareTo(INode other)
        {
            NodeInfoAttribute infoA = NodeInfo;
            NodeInfoAttribute infoB = other.NodeInfo;

            // Orders nodes first by their type metadata, then by Id. Both nodes need non-null
            // NodeInfo.
            int c = infoA.CompareTo(infoB);
            if (c != 0) { return c; }

            return (Id).CompareTo(other.Id);
        }

        /// <see cref="HierarchyObject{TparentObject,TchildObject,TDp}.LocalTrace"/>
        protected override TraceSource LocalTrace
        {
            get
            {
                return traceSource;
            }
        }

        public static TraceSource NodeTraceSource
        {
            get
            {
                return traceSource;
            }
        }
    }
}
