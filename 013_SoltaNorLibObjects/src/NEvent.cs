using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Ein Ereignisknoten, dessen Ereignis er auf eingehende Signale ausgibt.
    /// </summary>
    [StaticNodeInfo(typeof(NEvent), "GetNodeInfo")]
    public class NEvent : NWrapperBase
    {
        #region NStaticCall Controlpanel

        /// <summary>
        /// Selector für Ereignisse.
        /// </summary>
        static EventSelector selector;

        /// <summary>
        /// Beschreibt diesen Knoten.
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("event", ".NET",
                    "Wartet auf ein .NET-Ereignis");
        }

        /// <summary>
        /// Erstellt einen Ereignisknoten zum gegebenen Ereignis.
        /// </summary>
        /// <param name="memberInfo">
        /// Das Ereignis das dieser Knoten behandeln soll.
        /// </param>
        /// <returns>Der neue Knoten.</returns>
        public static NEvent Creator(MemberInfo memberInfo)
        {
            // A MemberInfo that is not an EventInfo throws InvalidCastException here.
            return new NEvent((EventInfo)memberInfo);
        }

        /// <summary>
        /// Erstellt einen neuen Ereignisknoten ohne Ereignis.
        /// </summary>
        public NEvent()
            : base()
        {
        }

        /// <summary>
        /// Erstellt einen neuen Ereignisknoten zum gegebenen Ereignis.
        /// </summary>
        /// <param name="eventInfo">Das Ereignis das dieser Knoten behandeln soll.</param>
        public NEvent(EventInfo eventInfo)
            : base()
        {
            EventInfo = eventInfo;
        }

        /// <summary>
        /// Überprüft das Ereignis.
        /// </summary>
        /// <param name="eI">Das zu überprüfende Ereignis.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Wenn <paramref name="eI"/> null ist.
        /// </exception>
        protected virtual void CheckEventInfo(EventInfo eI)
        {
            if (eI == null)
                throw new ArgumentNullException("eI");
        }

        /// <summary>
        /// Liefert oder setzt das Ereignis das von diesem Knoten repräsentiert wird.
        /// </summary>
        protected EventInfo EventInfo
        {
            get { return eventInfo; }
            set
            {
                // Assigning the current event again is a no-op, so the selector and ports are not
                // touched.
                if (eventInfo == value)
                    return; // Zuweisung an sich selbst
                try
                {
                    // Null is accepted without a check and clears the event.
                    if (value != null)
                        CheckEventInfo(value);
                    // The handler takes the event's own delegate type.
                    Delegate handler = value == null ? handlerDelegate
                        : Delegate.CreateDelegate(value.EventHandlerType, this, typeof(NEvent).GetMethod("Handler"));
                    // An event that fails the check leaves the old event in place; only the
                    // warning is written.
                    // A static event has no instance to come in: the handler moves from the old
                    // static event to the new one here. From an instance's event it is removed,
                    // and the next Work attaches it to the new event.
                    if (IsStatic(eventInfo))
                        eventInfo.RemoveEventHandler(null, handlerDelegate);
                    else if (lastInstance != null)
                        eventInfo.RemoveEventHandler(lastInstance, handlerDelegate);
                    lastInstance = null;
                    eventInfo = value;
                    handlerDelegate = handler;
                    if (IsStatic(eventInfo))
                        eventInfo.AddEventHandler(null, handlerDelegate);

                    // Sicherstellen daß das grün/rote Symbol auf diesem Knoten mit dem Selektor bei einem neuen
                    // Control Panel aufgehen wird.
                    if (selector != null)
                        selector.Event = eventInfo;

                    InitPorts();
                }
                catch (ArgumentException ex)
                {
                    TraceWarning(433, "Ungültiges Ereignis ausgewählt.", ex);
                }
            }
        }

        static bool IsStatic(EventInfo eI)
        {
            return eI != null && eI.GetAddMethod(true).IsStatic;
        }

        #endregion

        #region Knoteninitialisierung aus Portbeschreibung

        /// <summary>
        /// Initialisiert die Ports.
        /// </summary>
        protected override void Init()
        {
            // 1. Instanz Ereignishersteller.
            // 2. Trigger-Ausgabe: Wird immer beim Auslösen des Ereignisses signalisiert.
            // 3. Sender des Ereignisses.
            // 4. Ereignisargumente; (object sender, EventArgs e)

            base.Init();

            instanceTypeProvider = new InPortSingleDataTypeProvider();
            // Work handles a missing instance (and a static event needs none).
            instanceIP = new InPort(this, "instance", instanceTypeProvider) { IsMandatory = false };
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
            senderOP = new OutPort(this, "sender", typeof(Object));
            argsTypeProvider = new OutPortDataTypeProvider();
            argsOP = new OutPort(this, "eventArgs", argsTypeProvider);

            // A single delegate per event, so Work can remove exactly the handler it added
            // earlier. The EventInfo setter makes it again with the event's handler type.
            handlerDelegate = (EventHandler)Delegate.CreateDelegate(
                typeof(EventHandler), this, "Handler");
        }

        /// <summary>
        /// Initialisiert die In-/OutPorts neu oder passt ihren Typ an.
        /// </summary>
        protected override void InitPorts()
        {
            if (EventInfo != null && EventInfo.EventHandlerType != null)
            {
                // The handler type's Invoke signature gives the parameter types; for (sender,
                // args) the second one types the eventArgs port.
                MethodInfo mi = EventInfo.EventHandlerType.GetMethod("Invoke");

                // Wenn dieser Knoten eine Komponente bedient, diese sperren; je mehr umso besser.
                instanceTypeProvider.SupportedDataType = EventInfo.ReflectedType;
                ParameterInfo[] parms = mi.GetParameters();
                // Handlers that do not take exactly two parameters leave the eventArgs port
                // untyped.
                argsTypeProvider.SupportedDataType = parms.Length != 2 ? null : parms[1].ParameterType;
                // Once set to Synchron, parallel runs stay off even if a later event belongs to a
                // type that is not a Component.
                if (EventInfo.ReflectedType.IsSubclassOf(typeof(Component)))
                    Parallelizing = Parallelizing.Synchron;
            }
            else
            {
                instanceTypeProvider.SupportedDataType = null;
                argsTypeProvider.SupportedDataType = null;
            }
        }

        #endregion

        #region Controlpanel

        #region Control Panel Implementierung

        /// <summary>
        /// Initialisiert das Control Panel.
        /// </summary>
        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            if (selector == null)
            {
                selector = new EventSelector();
                selector.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            ctrlPanelExt.Control = selector;
            // Abonnieren des Selector Selection Changed event im angefügten ctr_Show
            // und abmelden des Handlers im ctr_Hide.
            ctrlPanelExt.Show += new EventHandler(ctrlPanelExt_Show);
            ctrlPanelExt.Hide += new EventHandler(ctrlPanelExt_Hide);
        }

        /// <summary>
        /// Entfernt Hooks, wenn das Control Panel geschlossen wird.
        /// </summary>
        private void ctrlPanelExt_Hide(object sender, EventArgs e)
        {
            selector.EventSelected -= new EventHandler(EventSelector_EventSelected);
        }

        /// <summary>
        /// Abonniert notwendige Hooks, wenn das Control Panel geöffnet wird.
        /// </summary>
        private void ctrlPanelExt_Show(object sender, EventArgs e)
        {
            selector.Event = EventInfo;
            selector.EventSelected += new EventHandler(EventSelector_EventSelected);
        }

        /// <summary>
        /// Eventhandler für ein neu gewähltes Ereignis.
        /// </summary>
        private void EventSelector_EventSelected(object sender, EventArgs e)
        {
            EventInfo = (sender as EventSelector).Event;
        }
        #endregion

        #endregion

        /// <summary>
        /// Beobachtet das zu konstruierende Objekt. 
        /// </summary>
        public override void Work(TokenSet ts)
        {
            Object newInstance = null;
            // Ereignishoster evtl. neu setzen.
            // Wenn keine neue Instanz empfangen wird, Instanz im Token
            // unverändert lassen.
            Token tok = ts[instanceIP];
            // Any state above NotSet counts as a received instance, and that includes a null
            // value, which detaches the handler.
            if (tok.State > TokenState.NotSet)
                newInstance = tok.Value;

            // Only a change of instance causes resubscription; the same object arriving again
            // keeps its single subscription.
            if (lastInstance != newInstance
                // Falls sowohl lastInstance als auch newInstance null sind, bleibt 
                // lastInstance auf den Wert null. Hierdurch entstehen keine NullPointer Exceptions
                // im AddEvent bzw. RemoveEvent.
                && EventInfo != null)
            {
                if (lastInstance != null)
                {
                    // The handler is removed from the previous object before being attached to the
                    // new one, so no two sources stay subscribed together.
                    EventInfo.RemoveEventHandler(lastInstance, handlerDelegate);
                    TraceVerbose(435, "Event Handler entfernt.");
                }
                if (newInstance != null)
                {
                    EventInfo.AddEventHandler(newInstance, handlerDelegate);
                    TraceVerbose(434, "Event Handler angefügt.");
                }
                lastInstance = newInstance;
            }

            // Handler can run on any thread, so queue access is locked on both sides.
            lock (eventQueue)
            {
                if (eventQueue.Count > 0)
                {
                    // Each Work call gives out one queued event; a second pending event
                    // reactivates the node instead of being dropped or merged.
                    Object[] eventArgs = eventQueue.Dequeue();
                    // Eigenschaften entnehmen.
                    senderOP.UpdateToken(eventArgs[0]);
                    argsOP.UpdateToken(eventArgs[1]);
                    // Event ausgeben.
                    triggerOP.UpdateToken(ControlTrigger.Instance, ts.StreamOfSet, ts.IndexOfSet);
                    // Weitere Events gesammelt? => Knoten erneut aktivieren.
                    if (eventQueue.Count > 0)
                        Reactivate = true;
                }
                else // Netzstörung verhindern.
                {
                    // With nothing queued, all outputs are marked NotSet for this stream and index
                    // so that downstream nodes receive no stale values.
                    senderOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                    argsOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                    triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }

            }
        }


        /// <summary>
        /// Ereignis Handler für ein in der NPackage hängendes Ereignis.
        /// </summary>
        public void Handler(object sender, EventArgs e)
        {
            // Eigeneingang signalisieren.
            TraceVerbose(436, "Ereignis empfangen.");
            // Queue first, activate afterwards, so that Work always finds at least this event.
            lock (eventQueue)
                eventQueue.Enqueue(new Object[] { sender, e });
            Activate();
        }

        /// <summary>
        /// Löst den Handler von einem statischen Ereignis, das den Knoten sonst überlebte.
        /// </summary>
        protected override void OnDisposing()
        {
            if (IsStatic(eventInfo))
                eventInfo.RemoveEventHandler(null, handlerDelegate);
            base.OnDisposing();
        }

        /// <summary>
        /// Schreibt das Ereignis in den Persistenzspeicher. 
        /// </summary>
        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            if (EventInfo != null)
                pw.WriteProperty("event", "\n" + ClrTools.GetDescriptor(EventInfo));
        }

        /// <summary>
        /// Ließt das Ereignis aus dem Persistenzspeicher.
        /// </summary>
        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            string desc = pr.ReadPropertyAsString("event", null);
            if (desc != null)
            {
                try
                {
                    // The setter logs invalid events itself; only lookup failures arrive at this
                    // catch.
                    EventInfo = ClrTools.FindEvent(desc);
                }
                catch (Exception ex)
                {
                    TraceWarning(437, "Ein Event wurde nicht gefunden.", ex);
                }
            }
        }

        protected override string GetTextLine1()
        {
            return EventInfo == null ? "" : EventInfo.ReflectedType.Namespace;
        }

        protected override string GetTextLine2()
        {
            return EventInfo == null ? "" : EventInfo.ReflectedType.Name + "::" + EventInfo.Name;
        }

        protected override Image GetInteractionSymbol1()
        {
            return imgList.Images["Event"];
        }

        #region Implementierung von NWrapperBase

        /// <summary>
        /// Die Warteschlange für die hereinkommender Ereignisse
        /// </summary>
        /// <remarks>
        /// Die Warteschlange wähl im Fall, dass zwei Ereignisse hintereinander hereinkommen,
        /// bevor <see cref="Work"/> ausgeführt werden konnte.
        /// </remarks>
        private readonly Queue<Object[]> eventQueue = new Queue<Object[]>(2);

        /// <summary>
        /// Das überwachte Ereignis.
        /// </summary>
        EventInfo eventInfo;

        /// <summary>
        /// Zuletzt empfangene Ereignishersteller.
        /// </summary>
        object lastInstance;

        /// <summary>
        /// Der Handler für das zu überwachende Ereignis.
        /// </summary>
        Delegate handlerDelegate;


        /// <summary>
        /// Type Provider für die Instanz-Ports.
        /// </summary>
        InPortSingleDataTypeProvider instanceTypeProvider;

        /// <summary>
        /// InPort für die Instanz.
        /// </summary>
        InPort instanceIP;

        /// <summary>
        /// OutPort für den Sender des Ereignisses.
        /// </summary>
        OutPort senderOP;

        /// <summary>
        /// Type Provider für den EventArgs-Port.
        /// </summary> 
        /// <remarks>Brauche ich nur um den Typ im Port weiterzureichen, da C# für jedes Event, das
        /// der Knoten erhalten will, einen speziellen Typ braucht.</remarks>
        OutPortDataTypeProvider argsTypeProvider;

        /// <summary>
        /// OutPort für die EventArgs.
        /// </summary>
        OutPort argsOP;

        /// <summary>
        /// OutPort für das Trigger-Ereignis, welches bei jeden Aufruf des Ereignishandlers ausgegeben wird.
        /// </summary>
        OutPort triggerOP;
        #endregion
    }
}
