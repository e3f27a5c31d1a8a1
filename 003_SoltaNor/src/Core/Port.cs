using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Properties;
using SoltaNor.Remoting;

namespace SoltaNor.Core
{
    /// <summary>
    /// PortBasisklasse
    /// </summary>
    public abstract class Port : ChildObject<INode, IPort>, IPort, IRemotePort
    {
        private static readonly TraceSource traceSource = new TraceSource("Port");

        private const bool SUPER_PORT_DEFAULT_VALUE = false;
        private const string SUPER_PORT_PERSISTENCE_NAME = "superPort";
        private const string SUPER_NAME_DEFAULT_VALUE = "port";
        private const string SUPER_NAME_PERSISTENCE_NAME = "superName";

        public event TokenUpdateHandler TokenUpdate;
        public event ConnectionChangedHandler ConnectionChange;

        /// <summary>
        /// Starts as NotSet, so CurrentTokenState and CurrentTokenValue are usable before any token
        /// arrives.
        /// </summary>
        Token readCopy = new Token(TokenState.NotSet);

        protected Port(INode parent, string name)
        {
            if (name == null) { throw new ArgumentNullException("name"); }

            Name = name;
            SuperName = SUPER_NAME_DEFAULT_VALUE;
            // A null parent leaves the port detached. Wrapping ports use this to add themselves
            // later.
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }

        #region HierarchyObject Implementierung
        /// <summary>
        /// Standardwert der vererbten Eigenschaft Name
        /// </summary>
        protected override string NameDefaultValue
        {
            get { return Resources.Port_Name_Default; }
        }
        #endregion

        protected void OnUpdate(Token token)
        {
            // The read copy is updated before listeners run, so handlers reading ReadCopy see the
            // new token.
            readCopy = token;
            if (TokenUpdate != null) { TokenUpdate(this, token); }
        }

        protected void OnConnectionChange(int count)
        {
            if (ConnectionChange != null)
            {
                ConnectionChange(this, count);
            }
        }

        /// <summary>
        /// Ob der Anschluss zu einem anderen so verbunden werden kann, dass eine sinnvolle Nutzung auf dem Ausführungspfad möglich wird.
        /// </summary>
        /// <param name="port">Anschluss, zu dem der Anschluss angebunden werden möchte.</param>
        /// <param name="possibleTypeSelection"></param>
        /// <returns>true, wenn die Anbindung zulässig ist; sonst false.</returns>
        public abstract bool IsConnectableTo(IPort port, out Type possibleTypeSelection);

        /// <summary>
        /// Soll den Anschluss mit einem kompatiblen verbinden, sofern möglich.
        /// </summary>
        /// <param name="port">Anschluss, zu dem eine Verbindung aufgebaut werden soll.</param>
        /// <returns>true, wenn die Anbindung zulässig war; sonst false.</returns>
        public abstract bool TryConnect(IPort port);

        /// <summary>
        /// Der Knoten, zu dem der Anschluss gehört.
        /// </summary>
        public INode Node
        {
            get
            {
                return Parent;
            }
        }

        /// <summary>
        /// Eindeutige Anschrift des Anschlusses
        /// </summary>
        /// <returns>Anschrift</returns>
        public string GetAddress()
        {
            if (Parent == null)
            {
                return "\\NoRuntime\\NoGraph\\NoNode\\" + Name;
            }
            return Parent.GetAddress() + "\\" + Name;
        }

        public Token ReadCopy
        {
            get
            {
                return readCopy;
            }
        }

        RemoteToken IRemotePort.ReadCopy
        {
            get { return new RemoteToken(Token.ToRemote(readCopy.State), readCopy.Stream == null ? null : readCopy.Stream.Name, readCopy.Index); }
        }

        public TokenState CurrentTokenState
        {
            get { return readCopy.State; }
        }

        public object CurrentTokenValue
        {
            get { return readCopy.Value; }
        }

        public bool IsSuperPort { get; set; }

        public string SuperName { get; set; }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            // Only values that differ from the defaults are written. OnRestore then supplies the
            // same defaults for any missing entry.
            if (IsSuperPort) { pw.WriteProperty(SUPER_PORT_PERSISTENCE_NAME, IsSuperPort); }
            if (SuperName != SUPER_NAME_DEFAULT_VALUE) { pw.WriteProperty(SUPER_NAME_PERSISTENCE_NAME, SuperName); }
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            IsSuperPort = pr.ReadPropertyAsBoolean(SUPER_PORT_PERSISTENCE_NAME, SUPER_PORT_DEFAULT_VALUE);
            SuperName = pr.ReadPropertyAsString(SUPER_NAME_PERSISTENCE_NAME, SUPER_NAME_DEFAULT_VALUE);
        }

        public static TraceSource PortTraceSource
        {
            get
            {
                return traceSource;
            }
        }

        protected override TraceSource LocalTrace
        {
            get
            {
                return traceSource;
            }
        }

        public abstract int ConnectionCount { get; }
    }
}
