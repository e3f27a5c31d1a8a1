/*
 * Loads a graph from an XML file in the runtime's subgraph library and shows it to the outer graph
 * as one node, whose ports are wrappers around the inner graph's super ports. Setting
 * SubGraphFile, directly or through OnRestore, first unloads any earlier inner graph and then
 * loads the new one. The wrappers pass connections, types and tokens through to the inner ports.
 * Work starts the inner nodes whose inputs have waiting tokens. When an inner super out port
 * fires, its wrapper fires and activates the outer nodes connected to it. The default command and
 * the "open" command both raise Open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Properties;

namespace SoltaNor.Core.Nodes
{
    /// <summary>
    /// Knoten, der einen weiteren Knoten kapselt. Genau wie der <see cref="Graph">Graph</see> hat er SuperPorts, die genauso behandelt werden. Der Knoten selber dient so als eine Art Superknoten, der die Funktionalität aller innenliegenden Knoten bereitstellt.
    /// </summary>
    [StaticNodeInfo(typeof(NSubGraph), "GetNodeInfo")]
    public class NSubGraph : Node
    {
        /// <summary>
        /// Gibt die Metadaten des Knotens an.
        /// </summary>
        /// <returns>Metadaten.</returns>
        public static NodeInfoAttribute GetNodeInfo()
        {
            // The StaticNodeInfo attribute on the class names this method by the string
            // "GetNodeInfo", so a rename must be matched there.
            return new NodeInfoAttribute(Resources.NSubGraph_Caption, Resources.NodeGroup_System, Resources.NSubGraph_Description);
        }

        /// <summary>
        /// Null means no subgraph is set; the SubGraphFile setter compares against this field to
        /// skip reloads.
        /// </summary>
        private string sgFile;

        /// <summary>
        /// Tritt auf, wenn der Subgraph geöffnet werden soll.
        /// </summary>
        public event EventHandler Open;

        /// <summary>
        /// Standardkonstruktor; registriert das Kommando zum Öffnen.
        /// </summary>
        public NSubGraph()
        {
            // Commands is keyed by the command string, and OnCommand matches this same "open" key.
            AddCommand(Resources.NSubGraph_Cmd_Open, "open");
            AttachExtension(new InPortPersistenceExt());
        }

        /// <summary>
        /// Der Dateiname des einzubindenden Graphen.
        /// </summary>
        public string SubGraphFile
        {
            get
            {
                return sgFile;
            }
            set
            {
                // Assigning the current value, including null over null, does nothing, so the file
                // is not reloaded.
                if (sgFile == value) { return; }
                sgFile = value;
                // Unloading first removes the old wrapping ports and the old inner graph before
                // new ones are built; assigning null only unloads, because LoadSubGraph returns on
                // a null file.
                UnloadSubGraph();
                LoadSubGraph();
            }
        }

        /// <summary>
        /// Der geladene Subgraph.
        /// </summary>
        public IGraph SubGraph { get; private set; }

        private void UnloadSubGraph()
        {
            // With no graph loaded there is nothing to undo, and Children is left as it is.
            if (SubGraph == null) { return; }
            // Isolate drops the outer connections first; for in ports it reaches the wrapped inner
            // port through the overridden Disconnect.
            Isolate();
            // Removes the wrapping ports, so the node is left without ports until the next load.
            Children.Clear();
            SubGraph.Dispose();
            SubGraph = null;
        }

        private void LoadSubGraph()
        {
            // Otherwise this needs Graph, its Runtime and its Configuration to be set; without a
            // library path the node stays portless.
            if (SubGraphFile == null || Graph.Runtime.Configuration.SubGraphLibraryPath == null)
            { return; }

            XmlGraphStorage gs = null;

            // Path.Combine joins the library path and the file name, e.g. "lib" and "a.xml" give
            // "lib\a.xml" on Windows; if sgFile is a rooted path, it is used as it stands.
            string fp = Path.Combine(Graph.Runtime.Configuration.SubGraphLibraryPath, sgFile);
            FileInfo fi = new FileInfo(fp);

            if (fi.Exists)
            {
                gs = new XmlGraphStorage(Graph.Runtime, fi.FullName);

                // No graph extensions are passed; a null result is logged as an error below, and
                // SubGraph stays null.
                SubGraph = gs.Restore(new IExtension<IGraph>[0]);

                if (SubGraph != null)
                {
                    // One wrapper per inner super port, named by its SuperName; each wrapper
                    // constructor adds itself to this node's Children.
                    foreach (InPort sIP in SubGraph.SuperInPorts)
                    {
                        new WrappingInPort(this, sIP);
                    }

                    foreach (OutPort sOP in SubGraph.SuperOutPorts)
                    {
                        new WrappingOutPort(this, sOP);
                    }

                    SubGraph.ActivateNodes();
                }
                else
                {
                    TraceError(321, Resources.NSubGraph_Load_LoadFailed + "\n" + Resources.File + ": " + sgFile);
                }
            }
            else
            {
                // A missing file only logs a warning and leaves the node with no ports and
                // SubGraph null.
                TraceWarning(322, Resources.NSubGraph_Load_FileNotFound + "\n" + Resources.File + ": " + sgFile);
            }
        }

        /// <summary>
        /// Aktiviert die inneren Knoten, deren gekapselte Eingabeports neue Werte haben.
        /// </summary>
        public override void Work()
        {
            // Collects distinct inner nodes, so if two wrapped ports of one inner node both hold
            // tokens, that node is activated once.
            List<INode> afterNodes = new List<INode>();

            foreach (InPort port in InPorts)
            {
                // The cast assumes every in port is a WrappingInPort, which holds while
                // LoadSubGraph is the only code that adds ports to this node.
                InPort wip = ((WrappingInPort)port).WrappedInPort;
                if (wip.HasWaitingToken && !afterNodes.Contains(wip.Parent))
                {
                    afterNodes.Add(wip.Parent);
                }
            }

            afterNodes.ForEach((INode n) => { n.Activate(); });
        }

        /// <summary>
        /// Double-clicking or the default action opens the subgraph, the same as the "open"
        /// command.
        /// </summary>
        public override void OnDefaultCommand()
        {
            OnOpen();
        }

        public override void OnCommand(string command)
        {
            // Any other command string is ignored.
            if (command == "open")
            {
                OnOpen();
            }
        }

        public void OnOpen()
        {
            // With no subscribers, opening has no effect.
            if (Open != null)
            {
                Open(this, EventArgs.Empty);
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            // Written only when set; restoring without the entry gives null, which loads nothing.
            if (SubGraphFile != null) { pw.WriteProperty("subGraphFile", SubGraphFile); }
            base.OnStore(pw);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            // Setting the file here loads the graph and builds the wrapping ports before
            // base.OnRestore runs. In Node.Duplicate the port entries are restored after the
            // node's own OnRestore, so the wrappers exist by then and are matched by their names.
            SubGraphFile = pr.ReadPropertyAsString("subGraphFile", null);
            base.OnRestore(pr);
        }

        protected override void OnDisposing()
        {
            // The inner graph is disposed together with this node, before the base disposing runs.
            UnloadSubGraph();
            base.OnDisposing();
        }

        /// <summary>
        /// Passes a null parent to the base and adds itself to the parent afterwards, so sIP and
        /// its event handlers are set before the port joins the node.
        /// </summary>
        class WrappingInPort : InPort
        {
            private readonly InPort sIP;

            public WrappingInPort(NSubGraph parent, InPort sIP)
                : base(null, sIP.SuperName)
            {
                this.sIP = sIP;
                // Token and data type changes of the inner port are raised again as events of the
                // wrapper.
                this.sIP.CurrentTokenChanged += sIP_CurrentTokenChanged;
                this.sIP.SupportedDataTypeChanged += sIP_SupportedDataTypeChanged;
                if (parent != null) { parent.Children.Add(this); }
            }

            void sIP_CurrentTokenChanged(object sender, EventArgs e)
            {
                OnCurrentTokenChanged();
            }

            void sIP_SupportedDataTypeChanged(object sender, EventArgs e)
            {
                OnSupportedDataTypeChanged();
            }

            public InPort WrappedInPort
            {
                get
                {
                    return sIP;
                }
            }

            #region InPort Delegation

            public override bool CanHaveQueue
            {
                get
                {
                    return sIP.CanHaveQueue;
                }
            }

            public override bool HasQueue
            {
                get
                {
                    return sIP.HasQueue;
                }
                set
                {
                    sIP.HasQueue = value;
                }
            }

            public override void Connect(OutPort outPort, Type typeSelection)
            {
                sIP.Connect(outPort, typeSelection);
            }

            public override void Disconnect()
            {
                sIP.Disconnect();
            }

            public override OutPort ConnectedOutPort
            {
                get
                {
                    return sIP.ConnectedOutPort;
                }
            }

            internal override void InternalConnect(OutPort outPort, Type typeSelection)
            {
                sIP.InternalConnect(outPort, typeSelection);
            }

            internal override void InternalDisconnect()
            {
                sIP.InternalDisconnect();
            }

            public override bool IsConnectableTo(IPort port, out Type possibleTypeSelection)
            {
                return sIP.IsConnectableTo(port, out possibleTypeSelection);
            }

            public override bool IsConnected()
            {
                return sIP.IsConnected();
            }

            public override Type[] SupportedTypes
            {
                get
                {
                    return sIP.SupportedTypes;
                }
            }

            public override Type SupportedDataType
            {
                get
                {
                    return sIP.SupportedDataType;
                }
                internal set
                {
                    sIP.SupportedDataType = value;
                }
            }

            public override CompatibilityChecker<OutPort> CompatibilityChecker
            {
                get
                {
                    return sIP.CompatibilityChecker;
                }
                set
                {
                    sIP.CompatibilityChecker = value;
                }
            }

            public override void NotifyTypeSupportChanged()
            {
                sIP.NotifyTypeSupportChanged();
            }

            public override bool IsCurrentTokenNew
            {
                get
                {
                    return sIP.IsCurrentTokenNew;
                }
            }

            public override bool HasWaitingToken
            {
                get
                {
                    return sIP.HasWaitingToken;
                }
            }

            public override Token CurrentToken
            {
                get
                {
                    return sIP.CurrentToken;
                }
            }

            public override T GetCurrentValue<T>(T def)
            {
                return sIP.GetCurrentValue(def);
            }

            public override T GetCurrentValue<T>(T def, bool mustBeValid)
            {
                return sIP.GetCurrentValue(def, mustBeValid);
            }

            /// <summary>
            /// Records the token as the wrapper's read copy and raises TokenUpdate on the wrapper,
            /// then hands the token to the inner port.
            /// </summary>
            public override void UpdateToken(Token token)
            {
                OnUpdate(token);
                sIP.UpdateToken(token);
            }

            #region UpdateWithNotSetAtDisconnect Property

            public override bool UpdateWithNotSetAtDisconnect
            {
                get
                {
                    return sIP.UpdateWithNotSetAtDisconnect;
                }
                set
                {
                    sIP.UpdateWithNotSetAtDisconnect = value;
                }
            }

            #endregion

            #endregion
        }

        /// <summary>
        /// Follows an inner super out port. Its own connections to outer in ports stay on the
        /// wrapper, while type and connectability questions go to the inner port.
        /// </summary>
        class WrappingOutPort : OutPort
        {
            private readonly OutPort sOP;

            public WrappingOutPort(INode parent, OutPort sOP)
                : base(null, sOP.SuperName)
            {
                // sOP must not be null; the wrapper subscribes to its TokenUpdate and Fired
                // events.
                if (sOP == null) { throw new ArgumentNullException("sOP"); }
                this.sOP = sOP;
                sOP.TokenUpdate += sOP_TokenUpdate;
                sOP.Fired += sOP_Fired;

                if (parent != null) { parent.Children.Add(this); }
            }

            /// <summary>
            /// Mirrors every token update of the inner port into the wrapper's read copy and
            /// listeners.
            /// </summary>
            void sOP_TokenUpdate(Port port, Token token)
            {
                UpdateToken(token);
            }

            /// <summary>
            /// Fires the wrapper, then activates each connected outer node once; two wrapper
            /// connections into the same node give a single Activate call.
            /// </summary>
            void sOP_Fired(OutPort oP, Token token)
            {
                Fire();

                List<INode> nodesToBeActivated = new List<INode>();

                foreach (InPort port in ConnectedPorts)
                {
                    INode n = port.Parent;
                    if (!nodesToBeActivated.Contains(n))
                    {
                        nodesToBeActivated.Add(n);
                    }
                }

                nodesToBeActivated.ForEach((INode node) => { node.Activate(); });
            }

            public OutPort WrappedOutPort
            {
                get
                {
                    return sOP;
                }
            }

            /// <summary>
            /// Ob der Anschluß zu einem anderen so verbunden werden kann, dass eine sinnvolle Nutzung auf dem Ausführungspfad möglich wird.
            /// </summary>
            /// <param name="port">Anschluss, zu dem der Anschluss angebunden werden möchte.</param>
            /// <param name="possibleTypeSelection"></param>
            /// <returns>true, wenn die Anbindung zulässig ist; sonst false.</returns>
            public override bool IsConnectableTo(IPort port, out Type possibleTypeSelection)
            {
                // Connectability is decided by the inner port's rules, not by the wrapper.
                return sOP.IsConnectableTo(port, out possibleTypeSelection);
            }

            internal override bool InternalIsConnetableTo(InPort iP, out Type typeSelection)
            {
                return sOP.InternalIsConnetableTo(iP, out typeSelection);
            }

            #region SOP Delegation

            /// <summary>
            /// Testet die Kompatibilität mit InPorts.
            /// </summary>
            public override CompatibilityChecker<InPort> CompatibilityChecker
            {
                get
                {
                    return sOP.CompatibilityChecker;
                }
                set
                {
                    sOP.CompatibilityChecker = value;
                }
            }

            /// <summary>
            /// Datentyp, den der Anschluss ausgeben wird.
            /// </summary>
            public override Type SupportedType
            {
                // The output type always follows the inner port, so a type change there is seen
                // here at once.
                get
                {
                    return sOP.SupportedType;
                }
            }

            #endregion
        }
    }
}
