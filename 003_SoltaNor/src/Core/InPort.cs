using System;
using System.Collections.Generic;
using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Properties;
using SoltaNor.Remoting;

namespace SoltaNor.Core {
  public class InPort : Port, IOutPortDataTypeProvider, IRemoteInPort {

    //
    //  Construction
    //

    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    /// <param name="dataTypes">Die von diesem Port unterstuetzen Datentypen. Kann <c>null</c> sein.</param>
    public InPort (INode parent, string name, params Type[] dataTypes)
      : base(parent, name) {
      // The base constructor runs first, so the parent already holds this port before the types
      // are set.
      SuperName = "in";
      supportedTypes = dataTypes;
    }


    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    /// <param name="typeProvider">Supported Typ Provider</param>
    public InPort (INode parent, string name, IInPortDataTypeProvider typeProvider)
      : this(null, name, (Type[])null) {
      // The chained constructor passes a null parent, so the provider is set before the port joins
      // the node. The child is added only once the types can be resolved.
      DataTypeProvider = typeProvider;
      if (parent != null)
        parent.Children.Add(this);
    }


    /// <summary>
    /// Initialisiert eine neue Instanz dieser Klasse.
    /// </summary>
    /// <param name="parent">Der Knoten, der den Port enthaelt.</param>
    /// <param name="name">Der Name des Ports.</param>
    public InPort (INode parent, string name)
      : this(parent, name, (Type[])null) {
    }


    //
    //  Datentypen
    //

    /// <summary>
    /// Ruft die vom Port unterstuetzen Datentypen ab. Kann auch <c>null</c> sein,
    /// z.B. wenn der Port alle Datentypen akzeptiert.
    /// </summary>
    public virtual Type[] SupportedTypes {
      // The provider takes precedence over the constructor types. With neither present the result
      // is an empty array, never null.
      get {
        if (dataTypeProvider != null) {
          return dataTypeProvider.SupportedDataTypes;
        } else if (supportedTypes != null) {
          return supportedTypes;
        } else {
          return new Type[0];
        }
      }
    }


    /// <summary>
    /// Der Typprovider dieses Ports. Wird dieser Wert gesetzt werden alle Typenlistenwerte
    /// aus folgendem Provider geladen. <c>null</c> = Anschluss hat keinen und die typen
    /// welche im Konstruktor angeben worden kommen zum Tragen.
    /// </summary>
    public IInPortDataTypeProvider DataTypeProvider {
      get { return dataTypeProvider; }
      set {
        // Re-assigning the same provider would register the port twice and raise a redundant type
        // change, so it returns early.
        if (dataTypeProvider == value)
          return;
        // The old provider is detached before the new one is attached. Otherwise it would keep
        // notifying a port it no longer serves.
        if (dataTypeProvider != null) {
          dataTypeProvider.UnregisterInPort(this);
          dataTypeProvider.SupportedDataTypesChanged -= dataTypeProvider_SupportedDataTypesChanged;
        }
        dataTypeProvider = value;
        if (dataTypeProvider != null) {
          dataTypeProvider.SupportedDataTypesChanged += dataTypeProvider_SupportedDataTypesChanged;
          dataTypeProvider.RegisterInPort(this);
        }
        // An existing connection is checked against the new types and may be dropped here.
        NotifyTypeSupportChanged();
      }
    }


    void dataTypeProvider_SupportedDataTypesChanged (object sender, EventArgs e) {
      NotifyTypeSupportChanged();
    }

    public virtual CompatibilityChecker<OutPort> CompatibilityChecker { get; set; }

    //
    //  Verbinden
    //

    /// <summary>
    /// Ruft ab, kann <c>- falls der angegebene Port ein OutPort ist - in welche gemeinsamen
    /// Typen eine Verbindung hergestellt werden kann.
    /// </summary>
    /// <param name="port"></param>
    /// <param name="possibleTypeSelection"></param>
    /// <returns>Gibt an, ob eine Verbindung hergestellt werden kann.</returns>
    public override bool IsConnectableTo (IPort port, out Type possibleTypeSelection) {
      if (port is OutPort) {
        // The check always runs from the out-port side, so both directions apply the same rules
        // and checker order.
        return ((OutPort)port).InternalIsConnetableTo(this, out possibleTypeSelection);
      } else {
        possibleTypeSelection = null;
        return false;
      }
    }


    /// <summary>
    /// Erstellt eine Verbindung mit einem anderen Port.
    /// </summary>
    /// <param name="outPort">Der andere Port.</param>
    /// <param name="typeSelection">Der gewaehlte Datentyp, z.B. einer der von
    /// <see cref="IsConnectableTo"/> gelieferten Datentypen.</param>
    public virtual void Connect (OutPort outPort, Type typeSelection) {
      // A connection needs a concrete type, which becomes SupportedDataType and drives token
      // conversion.
      if (typeSelection == null)
        throw new ArgumentNullException("typeSelection");

      // The out-port owns the link list and calls back into InternalConnect. Setting fields here
      // directly would leave the out-port unaware of the link.
      outPort.Connect(this, typeSelection);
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
          // The cast holds because IsConnectableTo returns true only for an OutPort.
          Connect((OutPort)port, usedType);
          return true;
        } catch (Exception exc) {
          // A failed connect is logged and reported as false rather than thrown.
          TraceError(522, Resources.InPort_TryConnectException, exc);
        }
      }
      return false;
    }


    /// <summary>
    /// Interne Verbindungsmethode. Wird nur von OutPort.Connect() aufgerufen.
    /// </summary>
    /// <param name="outPort">Der Ausgang mit dem verbinden soll oder <c>null</c> zum loesen der Verbindung.</param>
    /// <param name="typeSelection">Der gewaehlte Datentyp.</param>
    internal virtual void InternalConnect (OutPort outPort, Type typeSelection) {
      // An in-port holds at most one link, so any previous link is dropped before the new one is
      // recorded.
      Disconnect();
      // A null out-port only disconnects, which raises no Created event and leaves the type null.
      if ((connectedOutPort = outPort) != null) {
        SupportedDataType = typeSelection;
        OnConnectionChange(1);
        if (Parent != null && Parent.Graph != null) {
          Parent.Graph.OnConnectionAffected(this, outPort, ConnectionEventTyp.Created);
        }
      }
    }


    /// <summary>
    /// Loest ggf. bestehende Verbindungen zu diesem Port.
    /// </summary>
    public virtual void Disconnect () {
      // The out-port removes this port from its list and then calls InternalDisconnect, keeping
      // both sides consistent.
      if (connectedOutPort != null)
        connectedOutPort.Disconnect(this);
    }


    /// <summary>
    /// Interne Methode zum Trennen der Verbindung. Wird nur aus Outport.Disconnect(InPort)
    /// aufgerufen.
    /// Wurde mit updateWithNotSetAtDisconnect = true ein NodeActivate und ein Token <see cref="TokenState.NotSet"/> 
    /// an den InPort gedrückt.
    /// </summary>
    internal virtual void InternalDisconnect () {
      if (connectedOutPort != null) {
        connectedOutPort = null;
        SupportedDataType = null;
        OnConnectionChange(0);
        // When enabled, a NotSet token is pushed and the parent is activated so the node sees that
        // its input was lost. Parent must be non-null here.
        if (updateWithNotSetAtDisconnect) {
          UpdateToken(new Token(TokenState.NotSet));
          Parent.Activate();
        }        
      }
    }


    /// <summary>
    /// Ruft ab, ob dieser Port verbunden ist.
    /// </summary>
    /// <returns>True falls der Port verbunden ist, sonst false.</returns>
    public virtual bool IsConnected () {
      return connectedOutPort != null;
    }


    /// <summary>
    /// Ruft ab, welcher Datentyp für diesen Port ausgewählt wurde.
    /// </summary>
    public virtual Type SupportedDataType {
      get { return selectedType; }
      internal set {
        // The event is raised only on an actual change.
        if (selectedType != value) {
          selectedType = value;
          OnSupportedDataTypeChanged();
        }
      }
    }


    /// <summary>
    /// Diese Methode kann von Ausgangsports aufgerufen werden, um dem Eingang mitzuteilen,
    /// dass die unterstützten Datentypen geändert wurden. Wird die Verbindung überprüft
    /// um entscheiden zu können, ob diese noch aufrecht erhalten werden kann.
    /// </summary>
    public virtual void NotifyTypeSupportChanged () {
      if (connectedOutPort != null) {
        Type typeSel;
        // If the connection still matches, the chosen type may shift; if not, the link is dropped.
        if (DataTypeTools.MatchConnectionDataType(this, connectedOutPort, out typeSel)) {
          if (typeSel != SupportedDataType)
            SupportedDataType = typeSel;
        } else {
          Disconnect();
        }
      }
    }


    //
    //  Token
    //

    /// <summary>
    /// Diese Methode darf nur von einem OutPort aufgerufen werden.
    /// Falls mehrere Knoten diese Methode aufrufen, ist das Ergebnis undefiniert.
    /// Es wird folgender Datantypkonversionsversuch gestartet:
    /// token.Value ist nicht null,
    /// SupportedDataType != null,
    /// SupportedDataType.IsAssignabledFrom(token.Value.GetType()) == false.
    /// </summary>
    /// <param name="token">Das aktuellste an den Eingang gesendete Token.</param>
    public virtual void UpdateToken (Token token) {
      // Conversion is tried only when a type is chosen, the value is non-null and not already
      // assignable. For example, an int value with selected type double goes through DoConversion.
      if (selectedType != null && token.Value != null && !selectedType.IsAssignableFrom(token.Value.GetType())) {
        try {
          object value = DataTypeTools.DoConversion(token.Value, selectedType);
          // The rebuilt token keeps state, stream and index and replaces only the value.
          token = new Token(value, token.State, token.Stream, token.Index);
        } catch (Exception e) {
          // Eigentlich nichts passiert, ausser dass keine Typumwandlung stattgefunden hat.
          TraceWarning(520, String.Format(
            "Konvertierung von {0} nach {1} nicht möglich.",
            token.Value.GetType().FullName,
            selectedType.FullName), e);
        }
      }

      if (queue != null) {
        // A repeated NotSet is dropped while the queue still holds tokens, so NotSet runs do not
        // fill the queue.
        if (queue.Count > 0 && token.State == TokenState.NotSet && lastTokenState == TokenState.NotSet) {
          // Ignorier das token, wenn es ident mit dem letzten ist und das letzte consumed wurde.
        } else {
          if (queue.Count < capacity) {
            queue.Enqueue(token);
          } else {
            // When full, the oldest token is discarded. With capacity 100, the 101st token evicts
            // the first, and the count stays at capacity.
            queue.Dequeue();
            queue.Enqueue(token);
          }
        }
        // This is recorded even when the token was skipped, so consecutive NotSets keep being
        // collapsed.
        lastTokenState = token.State;
      } else {
        // Without a queue only the latest token is kept. Earlier unconsumed tokens are
        // overwritten.
        CurrentToken = token;
      }
      hasWaitingToken = true;

      OnUpdate(token);
    }


    /// <summary>
    /// Wird vom Knoten aufgerufen, um das naechste Token bereitzustellen. Rekursive Aufrufe
    /// muessen moeglich sein. Bei zusaetzlichen gleichen Aufrufen darf sich der Aufruf nichts
    /// aendern.
    /// </summary>
    public virtual void PrepareNextToken () {
      // Falls vorhanden aktuelles Token aus Warteschlange nehmen.
      if (queue != null && queue.Count > 0) {
        // Each call consumes one queued token and marks it new.
        CurrentToken = queue.Dequeue();
        isCurrentTokenNew = true;
        // falls Queue leer: eventuell vorhandenes "normales" aktuelles Token verwenden.
        if (queue.Count == 0) {
          // The waiting flag is cleared only when the queue runs empty, so the node keeps being
          // served until then.
          hasWaitingToken = false;
        }
      } else {
        if (hasWaitingToken) {
          hasWaitingToken = false;
          // Without a queue, CurrentToken was already set by UpdateToken. This call only marks it
          // new once.
          isCurrentTokenNew = true;
          //currentToken wird bereits vom letzten UpdateToken beantwortet
        } else {
          // Further calls without a new token report it as not new, which makes repeated calls
          // harmless.
          isCurrentTokenNew = false;
        }
      }
    }


    /// <summary>
    /// Feuert das <see cref="CurrentTokenChanged"/>-Ereignis.
    /// </summary>
    protected void OnCurrentTokenChanged () {
      if (CurrentTokenChanged != null)
        CurrentTokenChanged(this, EventArgs.Empty);
    }


    /// <summary>
    /// Feuert das <see cref="SupportedDataTypeChanged"/>-Ereignis.
    /// </summary>
    protected void OnSupportedDataTypeChanged () {
      if (SupportedDataTypeChanged != null)
        SupportedDataTypeChanged(this, EventArgs.Empty);
    }


    //
    // Properties
    //

    /// <summary>
    /// Ist 1 falls der Port verbunden ist, sonst 0.
    /// </summary>
    public override int ConnectionCount {
      get { return connectedOutPort != null ? 1 : 0; }
    }


    /// <summary>
    /// Gibt den zum InPort verbundenen OutPort aus.
    /// </summary>
    public virtual OutPort ConnectedOutPort {
      get { return connectedOutPort; }
    }


    /// <summary>
    /// Ruft ab oder legt fest, ob der Port mehrere Token aufnehmen kann.
    /// Dieser Wert kann, sofern er ungleich false ist, per Design, vom unbeteiligten
    /// Knoten <see cref="Node.Prepare"/> vorbelegt werden.
    /// </summary>
    public virtual bool CanHaveQueue {
      get { return queueable; }
      set {
        // Disabling queueing also drops any existing queue and its pending tokens.
        queueable = value;
        if (!queueable)
          HasQueue = false;
      }
    }


    /// <summary>
    /// Ruft ab oder legt fest, ob ueber Queue diskutiert ist und ggf. diese genutzt wird.       
    /// Möglichst flüssiges Umflashen auf einen anderen Wert.
    /// </summary>
    public virtual bool HasQueue {
      get { return queue != null; }
      set {
        if (value) {
          // A queue may only be enabled on a port that allows it.
          if (!queueable)
            throw new InvalidOperationException(Resources.InPort_QueueAllowed);
          if (queue == null) {
            queue = new Queue<Token>();
          }
        } else {
          // Turning the queue off discards all queued tokens.
          queue = null;
        }
      }
    }


    /// <summary>
    /// Capacity is not validated. It is read only when a token is enqueued into a full queue.
    /// </summary>
    public int Capacity {
      get { return capacity; }
      set {
        capacity = value;
      }
    }


    /// <summary>
    /// Ruft ab oder legt fest, ob der Port einen Wert halten muss, bevor der Knoten arbeitet
    /// (Default true): ein nicht verbundener Pflichteingang ohne Wert haelt den Knoten an. Ein
    /// verbundener Eingang erhaelt beim Verbinden stets ein Token.
    /// </summary>
    public virtual bool IsMandatory {
      get { return isMandatory; }
      set { isMandatory = value; }
    }


    /// <summary>
    /// Ist true, falls ein Token welches auf NotSet steht beim disconnect an diesem Port
    /// angelegt wird. Default ist false. Per Design wird aber man das in den Knoten beeinflussen.
    /// </summary>
    public virtual bool UpdateWithNotSetAtDisconnect {
      get { return updateWithNotSetAtDisconnect; }
      set { updateWithNotSetAtDisconnect = value; }
    }


    public virtual bool HasWaitingToken {
      get { return hasWaitingToken; }
    }


    public virtual bool IsCurrentTokenNew {
      get { return isCurrentTokenNew; }
    }


    /// <summary>
    /// Ruft ab, welches Token durch Portberechnung bisher genutzt wissensmaesig in der Nutzung steht.
    /// </summary>
    public virtual Token CurrentToken {
      get { return currentToken; }
      private set {
        currentToken = value;
        OnCurrentTokenChanged();
      }
    }


    /// <summary>
    /// Gibt den Wert des derzeitig aktiven Tokens als Wert zurück. Sollte
    /// der Status TokenState.NotSet sein so wird der default wert def
    /// übergeben.
    /// </summary>
    /// <typeparam name="T">Typ des gewünschten Wertes</typeparam>
    /// <param name="def">GGf. Default-Wert, im Falle der Abwesenheit des Tokens</param>
    /// <returns>Aktueller Wert als typisierter Wert, andernfalls Default</returns>
    public virtual T GetCurrentValue<T> (T def) {
      // The non-generic check means a null value for any type returns def rather than a cast null.
      if (currentToken.State != TokenState.NotSet) {
        //Type-Check
        if (!typeof(T).IsByRef && currentToken.Value == null) {
          return def;
        } else {
          // The cast throws InvalidCastException if the value is not a T.
          return (T)currentToken.Value;
        }
      }
      return def;
    }


    /// <summary>
    /// Gibt den Wert des derzeitig aktiven Tokens als Wert zurück.
    /// </summary>
    /// <typeparam name="T">Typ des gewünschten Wertes</typeparam>
    /// <param name="def">Default-Wert, im Falle der Abwesenheit des Tokens</param>
    /// <param name="mustBeValid">Gibt an ob der Token valid sein muss. Bei false
    /// wird auch alles andere als NotSet akteptiert.</param>
    /// <returns>Aktueller Wert als typisierter Wert, andernfalls Default</returns>
    public virtual T GetCurrentValue<T> (T def, bool mustBeValid) {
      // With mustBeValid, only Valid tokens count. Without it, anything other than NotSet is
      // accepted.
      if (mustBeValid ? currentToken.State == TokenState.Valid : currentToken.State != TokenState.NotSet) {
        //Type-Check
        if (!typeof(T).IsByRef && currentToken.Value == null) {
          return def;
        } else {
          return (T)currentToken.Value;
        }
      }
      return def;
    }

    //
    //  Persistenz
    //

    /// <summary>
    /// Schreibt den Status dieses Ports in die angegebenen PropertyWriter.
    /// </summary>
    /// <param name="pw">PropertyWriter</param>
    public override void OnStore (IPropertyWriter pw) {
      base.OnStore(pw);
      if (HasQueue) pw.WriteProperty("queued", true);
      // 100 is the default capacity and is not written. OnRestore falls back to the same 100.
      if (capacity != 100) pw.WriteProperty("capacity", capacity);
      pw.WriteProperty("updateWithNotSetAtDisconnect", updateWithNotSetAtDisconnect);
    }


    /// <summary>
    /// Initialisiert diesen Port mit den von den angegebenen PropertyReader
    /// gelesenen Werten.
    /// </summary>
    /// <param name="pr">PropertyWriter</param>
    public override void OnRestore (IPropertyReader pr) {
      base.OnRestore(pr);
      if (pr.ReadPropertyAsBoolean("queued", false))
        HasQueue = true;
      capacity = pr.ReadPropertyAsInt32("capacity", 100);
      // A missing entry restores as true, while the field starts out false. Older data therefore
      // enables NotSet on disconnect.
      updateWithNotSetAtDisconnect = pr.ReadPropertyAsBoolean("updateWithNotSetAtDisconnect", true);
    }


    //
    // ToString
    //

    /// <summary>
    /// Gibt den Namen des Ports zurück.
    /// </summary>
    /// <returns>Name des Ports</returns>
    public override string ToString () {
      return Resources.InPort + "[" + Name + "]";
    }


    public event EventHandler CurrentTokenChanged;
    public event EventHandler SupportedDataTypeChanged;


    private Type[] supportedTypes;
    private IInPortDataTypeProvider dataTypeProvider;
    private bool queueable = true;

    private Type selectedType;
    private OutPort connectedOutPort;
    private bool updateWithNotSetAtDisconnect;
    private bool isMandatory = true;
    private Queue<Token> queue;
    /// <summary>
    /// The port starts with a NotSet token, so GetCurrentValue returns the default before any
    /// update.
    /// </summary>
    private Token currentToken = new Token(TokenState.NotSet);
    private TokenState lastTokenState;
    private bool hasWaitingToken;
    private bool isCurrentTokenNew;
    // default
    private int capacity = 100;
  }
}
