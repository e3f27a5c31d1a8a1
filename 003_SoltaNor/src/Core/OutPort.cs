using System.Collections.Generic;
using System;
using SoltaNor.Properties;
using SoltaNor.Remoting;

namespace SoltaNor.Core {
  public class OutPort : Port, IRemoteOutPort {

    //
    //  Construction
    //

    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    /// <param name="dataType">Der Datentyp der validen ab dem Port zu verfuegung gestellt wird.</param>
    public OutPort (INode parent, string name, Type dataType)
      : base(parent, name) {
      // The base constructor runs first, so the parent already holds this port.
      SuperName = "out";
      supportedType = dataType;
    }


    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    public OutPort (INode parent, string name)
      : this(parent, name, (Type)null) {
    }


    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    /// <param name="typeProvider">Der Typeprovider dieses Ports. Beim Setzen wird
    /// <see cref="NotifyTypeSupportChanged"/> aufgerufen.
    /// </param>
    public OutPort (INode parent, string name, IOutPortDataTypeProvider typeProvider)
      : this(null, name, (Type)null) {
      // The chained constructor passes a null parent, so the provider is set before the port is
      // added to the node.
      DataTypeProvider = typeProvider;
      if (parent != null)
        parent.Children.Add(this);
    }


    //
    //  Datentyp
    //

    /// <summary>
    /// Ruft den vom Port unterstuetzen Datentyp ab oder null wenn der Port keinen 
    /// Datentyp unterstützt.
    /// </summary>
    public virtual Type SupportedType {
      get {
        if (dataTypeProvider != null) {
          return dataTypeProvider.SupportedDataType;
        } else {
          return supportedType;
        }
      }
    }


    /// <summary>
    /// Der Datentypprovider dieses Ports. Wird dieser auf einen Nicht-<c>null</c>-Wert
    /// gesetzt so haben Aufrufe der SupportedType Property keine Auswirkungen mehr.
    /// Siehe auch <see cref="IOutPortDataTypeProvider"/>.
    /// </summary>
    public IOutPortDataTypeProvider DataTypeProvider {
      get { return dataTypeProvider; }
      set {
        // Re-assigning the same provider is ignored to avoid a second subscription.
        if (dataTypeProvider == value)
          return;
        if (dataTypeProvider != null) {
          dataTypeProvider.SupportedDataTypeChanged -= dataTypeProvider_SupportedDataTypeChanged;
        }
        dataTypeProvider = value;
        if (dataTypeProvider != null) {
          dataTypeProvider.SupportedDataTypeChanged += dataTypeProvider_SupportedDataTypeChanged;
        }
        // Existing links are re-evaluated against the new type.
        NotifyTypeSupportChanged();
      }
    }


    /// <summary>
    /// Handler des SupportedDataTypeChanged-Ereignisses des Providers.
    /// </summary>
    /// <param name="sender">OutPortDataTypeProvider der das SupportedDataTypeChanged-Event
    /// angestoßen hat.</param>
    /// <param name="e">EventArgs</param>
    void dataTypeProvider_SupportedDataTypeChanged (object sender, EventArgs e) {
      IOutPortDataTypeProvider provider = (IOutPortDataTypeProvider)sender;
      // A null type only clears the cached type. No re-check runs, so existing links stay as they
      // are.
      if (provider.SupportedDataType == null) {
        supportedType = null;
        return;
      }
      supportedType = provider.SupportedDataType;
      NotifyTypeSupportChanged();
    }

    //
    //  Token
    //


    /// <summary>
    /// Wird intern von InPort.Connect aufgerufen.
    /// </summary>
    /// <param name="iP">Der InPort der verbunden werden soll.</param>
    /// <param name="typeSelection">Der ausgewählte Typ.</param>
    public void Connect (InPort iP, Type typeSelection) {
      // The port is added to the list before InternalConnect so that state is complete when the
      // in-port raises its Created event.
      lock (inPortsSyncRoot) {
        connectedInPorts.Add(iP);
      }
      iP.InternalConnect(this, typeSelection);
      TraceVerbose(501, Resources.Port_Connected + '\n'
        + Resources.simple_from + ' '
        + Parent + ' '
        + this + '\n'
        + Resources.simple_to + ' '
        + iP.Parent + ' '
        + iP);
      OnConnectionChange(connectedInPorts.Count);
      // A new link immediately receives the current token and activates the target node, so it
      // does not wait for the next Fire.
      iP.UpdateToken(ReadCopy);
      iP.Parent.Activate();
    }

    /// <summary>
     /// Verbindet mit einem beliebigen Port sofern dies möglich ist.
     /// Es wird einfach ein typ gewählt. Es wird also eine verbindung versucht.
     /// Ob diese geht ist vorher nicht klar.
     /// </summary>
     /// <param name="port">Der Port zu welchem eine Verbindung hergestellt werden soll.</param>
     /// <returns>Gibt an, ob eine Verbindung hergestellt wurde.</returns>
    public override bool TryConnect (IPort port) {
      if (port == null)
        throw new ArgumentNullException("port");
      Type usedType;
      if (IsConnectableTo(port, out usedType)) {
        try {
          Connect((InPort)port, usedType);
          return true;
        } catch (Exception exc) {
          TraceError(521, Resources.OutPort_TryConnectException, exc);
        }
      }
      return false;
    }




    /// <summary>
    /// Entfernt eine bestehende Verbindung zum angegebenen Port.
    /// </summary>
    /// <param name="iP">Der Port zu dem die Verbindung geloest werden soll (muss nicht
    /// zwingend vorher verbunden gewesen sein).</param>
    public void Disconnect (InPort iP) {
      lock (inPortsSyncRoot) {
        // Removal tolerates ports that are not in the list. InternalDisconnect is still called.
        connectedInPorts.Remove(iP);
      }
      iP.InternalDisconnect();
      TraceVerbose(502, "Verbindung getrennt.\n"
        + Resources.simple_from + ' '
        + Parent + ' '
        + this + '\n'
        + Resources.simple_to + ' '
        + iP.Parent + ' '
        + iP);
      OnConnectionChange(connectedInPorts.Count);
      if (Parent != null && Parent.Graph != null) {
        Parent.Graph.OnConnectionAffected(iP, this, ConnectionEventTyp.Destroyed);
      }
    }


    /// <summary>
    /// Löst bestehende Verbindungen zu anderen Ports auf.
    /// </summary>
    public void DisconnectAll () {
      List<InPort> errs = new List<InPort>();
      // The loop iterates a copy because Disconnect removes entries from connectedInPorts.
      errs.AddRange(connectedInPorts);
      foreach (InPort iP in errs) {
        Disconnect(iP);
      }
    }


    /// <summary>
    /// Diese Methode kann aufgerufen werden um dem Port mitzuteilen, dass beabsichtigt ist, die
    /// Liste der unterstuetzten Datentypen zu aendern (z.B. falls durch anlegen eines Tokens die
    /// Liste erst feststeht). Damit wird die Verbindung neu geprueft und ggf. getrennt.
    /// </summary>
    public void NotifyTypeSupportChanged () {
      if(connectedInPorts.Count > 0) {
        List<InPort> errs = new List<InPort>();
        // Each link is torn down and rebuilt on a copy of the list. Incompatible ports stay
        // disconnected, and compatible ones reconnect with a possibly new type and receive the
        // current token again.
        errs.AddRange(connectedInPorts);
        foreach (InPort iP in errs) {
          iP.Disconnect();
          Type usedType;
          if (InternalIsConnetableTo(iP, out usedType)) {
            Connect(iP, usedType);
          }
        }
      }
    }

    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary> 
    /// <param name="token">Das zu lesende Token.</param>
    public void UpdateToken (Token token) {
      // Setting the token does not deliver it. Delivery happens only in Fire, and needToFire marks
      // that pending.
      OnUpdate(token);
      needToFire = true;
    }

    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary> 
    /// <param name="value">Das zu lesenden Wert.</param>
    public void UpdateToken (object value) {
      OnUpdate(new Token(value));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary> 
    /// <param name="value">Das zu lesenden Wert.</param>
    /// <param name="stream">Der dahinterliegende Stream.</param>
    /// <param name="index">Die Stream-Position.</param>
    public void UpdateToken (object value, Stream stream, long index) {
      OnUpdate(new Token(value, stream, index));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary> 
    /// <param name="state">der Token-Status.</param>
    public void UpdateToken (TokenState state) {
      OnUpdate(new Token(state));
      needToFire = true;
    }

    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary> 
    /// <param name="state">der Token-Status.</param>
    /// <param name="stream">Der dahinterliegende Stream.</param>
    /// <param name="index">Die Stream-Position.</param>
    public void UpdateToken (TokenState state, Stream stream, long index) {
      OnUpdate(new Token(state, stream, index));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary>
    /// <param name="value">Das zu lesenden Wert.</param>
    /// <param name="state">der Token-Status.</param>
    public void UpdateToken (Object value, TokenState state) {
      OnUpdate(new Token(value, state));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary>
    /// <param name="value">Das zu lesenden Wert.</param>
    /// <param name="state">der Token-Status.</param>
    /// <param name="stream">Der dahinterliegende Stream.</param>
    /// <param name="index">Die Stream-Position.</param>
    public void UpdateToken (Object value, TokenState state, Stream stream, long index) {
      OnUpdate(new Token(value, state, stream, index));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares NotSet-Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary>
    public void UpdateTokenNotSet () {
      OnUpdate(new Token(TokenState.NotSet));
      needToFire = true;
    }


    /// <summary>
    /// Schreibt ein auf den OtPort lesbares NotSet-Token was dann wiederum in den InPort
    /// durchgeschrieben wird. Diese Methode ist typischerweise verwendbar in den Implementationen
    /// der Methode Prepare an der bereitstellung der Zugriffstokenbeistellung.
    /// </summary>
    /// <param name="stream">Der dahinterliegende Stream.</param>
    /// <param name="index">Die Stream-Position.</param>
    public void UpdateTokenNotSet (Stream stream, long index) {
      OnUpdate(new Token(TokenState.NotSet, stream, index));
      needToFire = true;
    }


    /// <summary>
    /// Feuert derzeitige Token and den Eingaengen und den Datentransfer Prozess durch.
    /// Feuert alle <see cref="FireHandler"/>.
    /// </summary>
    public void Fire () {
      lock (inPortsSyncRoot) {
        connectedInPorts.ForEach(delegate(InPort iP) {
          // Each connected in-port receives ReadCopy under the lock. Handlers run outside the
          // lock.
          iP.UpdateToken(ReadCopy);
        });
      }
      // The flag is cleared even when no port is connected.
      needToFire = false;
      if (firedHandler != null)
        firedHandler.ForEach(delegate(FireHandler handler) {
          handler(this, ReadCopy);
        });
    }


    //
    // Properties
    //

    /// <summary>
    /// Ruft ab, die Anzahl der aktuell bestehenen Verbindungen vom diesem Ausgang zu Eingaengen.
    /// </summary>
    public override int ConnectionCount {
      get {
        return connectedInPorts.Count;
      }
    }


    /// <summary>
    /// Ruft ab, kann <c>- falls der angegebene Port ein OutPort ist - in welche gemeinsamen
    /// Typen eine Verbindung hergestellt werden kann.
    /// </summary>
    /// <param name="port">Der Port zu dem eine Verbindung moeglich sein soll.</param>
    /// <param name="possibleTypeSelection">Enthaelt beim Riuckgabewert true die gemeinsamen Datentypen.
    /// Der Wert ist undefiniert, sofern der Rueckgabewert false ist.</param>
    /// <returns>Gibt <c>true</c> zurück, falls verbunden werden kann. Andernfalls wird <c>false</c> zurückgesendet.</returns>
    public override bool IsConnectableTo (IPort port, out Type possibleTypeSelection) {
      if (port is InPort) {
        return InternalIsConnetableTo((InPort)port, out possibleTypeSelection);
      } else {
        possibleTypeSelection = null;
        return false;
      }
    }


    /// <summary>
    /// Ruft ab oder legt fest den CompatibilityChecker.
    /// </summary>
    public virtual CompatibilityChecker<InPort> CompatibilityChecker {
      get { return compChecker; }
      set { compChecker = value; }
    }


    /// <summary>
    /// Interne Methode zum ueberpruefen auf Verfuegbarkeit einer Verbindung zum uebergebenen Port.
    /// </summary>
    /// <param name="iP">Der Eingang zu dem uebergeprueft werden soll.</param>
    /// <param name="typeSelection">Falls die Rueckgabe true liefert enthaelt diese Variable
    /// die moeglichen zu verwendenden Datentypen der miteinander kompatibel sind.</param>
    /// <returns>Gibt <c>true</c> zurück falls eine Verbindung beim gegebenen <see cref="Type"/> möglich ist.</returns>
    internal virtual bool InternalIsConnetableTo (InPort iP, out Type typeSelection) {
      // An own checker wins over the in-port's checker, and that one over the default type
      // matching.
      if (compChecker != null) {
        return compChecker(iP, out typeSelection);
      } else if (iP.CompatibilityChecker != null) {
        return iP.CompatibilityChecker(this, out typeSelection);
      } else {
        return DataTypeTools.MatchConnectionDataType(iP, this, out typeSelection);
      }
    }


    /// <summary>
    /// Ruft die Liste aller verbundenen Eingangsports ab.
    /// </summary>
    public virtual InPort[] ConnectedPorts {
      get {
        // A snapshot is returned, so callers cannot change the link list.
        return connectedInPorts.ToArray();
      }
    }


    /// <summary>
    /// Ruft ab, ob seit dem letzten Feuern ein neues Token gesetzt wurde (true),
    /// oder nicht (false).
    /// </summary>
    public virtual bool NeedToFire {
      get { return needToFire; }
    }


    /// <summary>
    /// Fügt einen Handler für das Ereignis hinzu, wenn das Token
    /// verfügbar ist.
    /// </summary>
    public event FireHandler Fired {
      add {
        if (firedHandler == null) {
          firedHandler = new List<FireHandler>();
        }
        firedHandler.Add(value);
      }
      remove {
        // Removing when no handler was ever added throws, because the list is null then.
        firedHandler.Remove(value);
        if (firedHandler.Count == 0) {
          // The list is nulled when empty so Fire can skip handlers with one null check.
          firedHandler = null;
        }
      }
    }

    //
    // ToString
    //

    /// <summary>
    /// Gibt den Namen des Ports zurück.
    /// </summary>
    /// <returns>Name des Ports</returns>
    public override string ToString () {
      return Resources.OutPort + "[" + Name + "]";
    }

    private List<FireHandler> firedHandler;
    private Type supportedType;
    private IOutPortDataTypeProvider dataTypeProvider = null;

    private readonly List<InPort> connectedInPorts = new List<InPort>();
    private readonly Object inPortsSyncRoot = new Object();
    private CompatibilityChecker<InPort> compChecker;
    /// <summary>
    /// It starts true, so a new port counts as needing a fire.
    /// </summary>
    private bool needToFire = true;
  }
}
