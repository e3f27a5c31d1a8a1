using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    /// <summary>
    /// Dispatches <see cref="Message"/>s to receivers. <see cref="TraceSource"/> objects can be attached to a <see cref="MessageBus"/> object.
    /// The <see cref="MessageBus"/> object dispatches incoming messages to attached message listeners.
    /// </summary>
    public class MessageBus : IStorable, IDisposable
    {
        private const string TRACE_LOCATION = "MessageBus_TraceLocation";

        /// <summary>
        /// Source to identify <see cref="Message"/>s created by the <see cref="MessageBus"/> object.
        /// </summary>
        private const string MSGBUS_SRC = "MessageBus";
        /// <summary>
        /// Trace Tiefe
        /// </summary>
        private const int TRACE_DEPTH = 3;
        /// <summary>
        /// Legt fest, ob bei der Lokalisierung die Zeilennummer ermittelt wird.
        /// </summary>
        private const bool LINE_NUMBER = false;

        /// <summary>
        /// Listener that is added to every TraceSource coupled to the bus. Each override turns the
        /// trace call into a Message and passes it to the owning bus, on the thread that traced.
        /// </summary>
        private class MessageBusTraceListener : TraceListener
        {
            /// <summary>
            /// Stack depth handed to the location lookup. It is larger than TRACE_DEPTH because a
            /// trace call arrives through the TraceSource frames before it reaches this listener,
            /// while the public Send methods call Process directly.
            /// </summary>
            private const int TD = 5;

            private readonly MessageBus msgBus;

            public MessageBusTraceListener(MessageBus msgBus, string name)
                : base(name)
            {
                this.msgBus = msgBus;
            }

            public override void TraceData(TraceEventCache eventCache,
                string source, TraceEventType eventType, int id,
                object data)
            {
                // A single data object is wrapped in a one-element array, so both TraceData
                // overloads produce the same Message shape.
                msgBus.Process(new Message(eventType, source, id, null, new object[] { data }), TD);
            }

            public override void TraceData(TraceEventCache eventCache,
                string source, TraceEventType eventType, int id,
                params object[] data)
            {
                msgBus.Process(new Message(eventType, source, id, null, data), TD);
            }

            public override void TraceEvent(TraceEventCache eventCache,
                string source, TraceEventType eventType, int id)
            {
                msgBus.Process(new Message(eventType, source, id, null), TD);
            }

            public override void TraceEvent(TraceEventCache eventCache,
                string source, TraceEventType eventType, int id,
                string message)
            {
                msgBus.Process(new Message(eventType, source, id, message), TD);
            }

            public override void TraceEvent(TraceEventCache eventCache,
                string source, TraceEventType eventType, int id,
                string format, params object[] args)
            {
                // The text is formatted on the tracing thread before it is queued. A format string
                // that does not match args throws FormatException to the caller that traced.
                msgBus.Process(new Message(eventType, source, id, args == null ? format : String.Format(format, args)), TD);
            }

            public override void Fail(string message)
            {
                // Fail carries no source and id 0, and is always recorded as an Error.
                msgBus.Process(new Message(TraceEventType.Error, null, 0, message), TD);
            }

            public override void Fail(string message, string detailMessage)
            {
                msgBus.Process(new Message(TraceEventType.Error, null, 0, message, detailMessage), TD);
            }

            public override void Write(string message)
            {
                // Write and WriteLine produce identical Information messages; no line break is
                // added or tracked.
                msgBus.Process(new Message(TraceEventType.Information, null, 0, message), TD);
            }

            public override void WriteLine(string message)
            {
                msgBus.Process(new Message(TraceEventType.Information, null, 0, message), TD);
            }
        }

        private static MessageBus defaultInstance = null;
        /// <summary>
        /// Statische Instanz die in den meisten Fällen ausreichend ist
        /// </summary>
        public static MessageBus DefaultInstance
        {
            get
            {
                // Created on first access and then reused. The default bus is coupled to the six
                // model trace sources below, so their output reaches its history and handlers.
                if (defaultInstance == null)
                {
                    defaultInstance = new MessageBus("default");
                    defaultInstance.AtachToTraceSource(Model.BaseObject.BaseTraceSource);
                    defaultInstance.AtachToTraceSource(CoreTrace.TraceSource);
                    defaultInstance.AtachToTraceSource(Runtime.RuntimeTraceSource);
                    defaultInstance.AtachToTraceSource(Graph.GraphTraceSource);
                    defaultInstance.AtachToTraceSource(Node.NodeTraceSource);
                    defaultInstance.AtachToTraceSource(Port.PortTraceSource);
                }
                return defaultInstance;
            }
        }

        private readonly List<Message> history;
        private readonly MessageBusTraceListener traceListener;
        private readonly List<TraceSource> traceSources;

        private readonly Thread dispatcherThread;
        private readonly AutoResetEvent dispatcherEvent;
        /// <summary>
        /// The queue also serves as the lock object for both enqueue and dequeue.
        /// </summary>
        private readonly Queue<Message> dispatcherQueue;
        private bool disposed = false;

        /// <summary>
        /// Constructs a new instance of the MessageBus class.
        /// </summary>
        /// <param name="name">The name of the new bus.</param>
        public MessageBus(string name)
        {
            // Each bus starts its own dispatcher thread in the constructor, and the thread runs
            // until Dispose.
            traceListener = new MessageBusTraceListener(this, name);
            traceSources = new List<TraceSource>();
            history = new List<Message>();
            dispatcherEvent = new AutoResetEvent(false);
            dispatcherQueue = new Queue<Message>();
            dispatcherThread = new Thread(Dispatcher);
            // Handlers run on this below-normal thread, not on the thread that sent or traced the
            // message.
            dispatcherThread.Priority = ThreadPriority.BelowNormal;
            dispatcherThread.IsBackground = true;
            dispatcherThread.Start();
        }

        /// <summary>
        /// Tritt auf, wenn ein <see cref="Message"/>-Objekt auf dieser <see cref="MessageBus"/> empfangen wird.
        /// </summary>
        public event MessageHandler Message;

        /// <summary>
        /// Default true. Turning it off stops recording only; messages are still dispatched.
        /// </summary>
        bool storeHistory = true;
        /// <summary>
        /// Gibt einen Wert der anzeigt, ob das Verzeichnis registrierter <see cref="Message"/>-Objekte
        /// gesichert werden soll, oder den entsprechenden Wert festlegt.
        /// </summary>
        /// <value>
        /// Wahr, wenn Verlauf gesichert werden soll, sonst falsch. Der Standard ist wahr.
        /// </value>
        public bool StoreHistory { get { return storeHistory; } set { storeHistory = value; } }

        /// <summary>
        /// Gibt das Verzeichnis der vom Bus empfangenen Nachrichten wieder.
        /// </summary>
        /// <value>
        /// Auflistung von <see cref="Message"/>-Objekten
        /// </value>
        public IEnumerable<Message> History { get { lock (history) { return history.ToArray(); } } }

        /// <summary>
        /// Löscht das Nachrichtenverzeichnis.
        /// </summary>
        public void ClearHistory()
        {
            lock (history)
            {
                history.Clear();
            }
        }

        /// <summary>
        /// Koppelt ein TraceSource-Objekt an den <see cref="MessageBus"/>.
        /// </summary>
        /// <param name="source">Das zu koppelnde TraceSource-Objekt.</param>
        /// <remarks>
        /// Es wird der TraceListener des <see cref="MessageBus"/>-Objekts an die 
        /// <see cref="TraceListenerCollection"/> des übergebenen Objekts angehängt.
        /// </remarks>
        /// <seealso cref="TraceListenerCollection.Add"/>
        /// <example>
        /// Mit diesem Programm-Code koppeln Sie ein neues TraceSource-Objekt mit dem Standard-Bus.
        /// <code>
        /// MessageBus.DefaultInstance.AtachToTraceSource(
        ///     new TraceSource("newSource"));
        /// </code>
        /// </example>
        public void AtachToTraceSource(TraceSource source)
        {
            // A source is coupled at most once, so the listener never sits twice in its collection
            // and messages are not duplicated.
            if (!traceSources.Contains(source))
            {
                traceSources.Add(source);
                source.Listeners.Add(traceListener);
            }
        }

        /// <summary>
        /// Löst das gekoppelte <see cref="TraceSource"/>-Objekt von diesem <see cref="MessageBus"/> ab.
        /// </summary>
        /// <param name="source">Das abzulösende TraceSource-Objekt.</param>
        /// <remarks>
        /// Es wird der Listener des <see cref="MessageBus"/>-Objekts aus der 
        /// <see cref="TraceListenerCollection"/> entfernt.
        /// </remarks>
        /// <seealso cref="TraceListenerCollection.Remove"/>
        /// <seealso cref="AtachToTraceSource"/>
        /// <example>
        /// Mit diesem Programm-Code koppeln Sie ein TraceSource-Objekt von dem Standard-Bus ab.
        /// <code>
        /// MessageBus.DefaultInstance.DetachFromTraceSource(source);
        /// </code>
        /// </example>
        public void DetachFromTraceSource(TraceSource source)
        {
            // Sources that were never coupled through this bus are ignored.
            if (traceSources.Contains(source))
            {
                source.Listeners.Remove(traceListener);
                traceSources.Remove(source);
            }
        }

        /// <summary>
        /// Gibt wieder, ob beim Verarbeiten einer Nachricht automatisch eine Lokalisierung durchgeführt
        /// wird. Oder setzt diesen Wert.
        /// </summary>
        public bool TraceLocation { get; set; }

        /// <summary>
        /// Consumer loop of the dispatcher thread. It blocks until signalled and then delivers
        /// every queued message in arrival order.
        /// </summary>
        private void Dispatcher()
        {
            Message msg = default(Message);
            while (!disposed)
            {
                // An AutoResetEvent can fold several Set calls into one wake-up. Draining the
                // whole queue below keeps messages from being left behind.
                dispatcherEvent.WaitOne();
                if (disposed)
                {
                    // Messages still queued at this point are never delivered.
                    return;
                }
                while (TryDequeueForDispatch(ref msg))
                {
                    // The event field is read again for every message, so a handler subscribed
                    // while the queue drains receives the next message.
                    MessageHandler handler = Message;
                    if (handler != null)
                    {
                        try
                        {
                            handler(msg);
                        }
                        catch (Exception)
                        {
                            // A failing handler must not end the dispatcher thread.
                        }
                    }
                }
            }

        }

        private void EnqueueForDispatch(Message msg)
        {
            lock (dispatcherQueue)
            {
                dispatcherQueue.Enqueue(msg);
                // Set is called after the enqueue and inside the lock, so the woken dispatcher
                // always finds the new item.
                dispatcherEvent.Set();
            }
        }

        private bool TryDequeueForDispatch(ref Message msg)
        {
            lock (dispatcherQueue)
            {
                // On an empty queue this returns false and leaves msg unchanged.
                if (dispatcherQueue.Count > 0)
                {
                    msg = dispatcherQueue.Dequeue();
                    return true;
                }
                return false;

            }
        }

        /// <summary>
        /// Verarbeitet eine Nachricht
        /// </summary>
        /// <param name="msg">Nachricht</param>
        /// <param name="traceDepth">Trace Tiefe für die Line Number Analyse</param>
        private void Process(Message msg, int traceDepth)
        {
            // After Dispose, messages are dropped silently: they are neither recorded nor
            // dispatched.
            if (disposed)
            {
                return;
            }

            if (TraceLocation)
            {
                // The location has to be taken here on the sending thread, because the dispatcher
                // thread's stack no longer holds the caller.
                msg.Location = LogTools.Location(traceDepth, LINE_NUMBER);
            }

            // History is written before dispatch, so a message is recorded even when no handler is
            // subscribed.
            if (storeHistory)
            {
                lock (history)
                {
                    history.Add(msg);
                }
            }

            EnqueueForDispatch(msg);
        }

        /// <summary>
        /// Sendet/Verarbeitet eine Nachricht
        /// </summary>
        /// <param name="msg">Nachricht</param>
        public void Send(Message msg)
        {
            // Keeps the source given in msg. The SendError, SendWarning, SendInfo and SendVerbose
            // variants always use MSGBUS_SRC as the source.
            Process(msg, TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Nachricht
        /// </summary>
        /// <param name="typ">Typ der Nachricht</param>
        /// <param name="source">Quelle der Meldung (TraceSource.Name)</param>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        /// <param name="data">Daten</param>
        public void Send(TraceEventType typ, string source, int id, string text, params object[] data)
        {
            Process(new Message(typ, source, id, text, data), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Fehlermeldung
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        /// <param name="data">Daten</param>
        public void SendError(int id, string text, params object[] data)
        {
            Process(new Message(TraceEventType.Error, MSGBUS_SRC, id, text, data), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Fehlermeldung
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        public void SendError(int id, string text)
        {
            Process(new Message(TraceEventType.Error, MSGBUS_SRC, id, text), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Warnung
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        /// <param name="data">Daten</param>
        public void SendWarning(int id, string text, params object[] data)
        {
            Process(new Message(TraceEventType.Warning, MSGBUS_SRC, id, text, data), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Warnung
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        public void SendWarning(int id, string text)
        {
            Process(new Message(TraceEventType.Warning, MSGBUS_SRC, id, text), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Information
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        public void SendInfo(int id, string text)
        {
            Process(new Message(TraceEventType.Information, MSGBUS_SRC, id, text), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine Information
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        /// <param name="data">Daten</param>
        public void SendInfo(int id, string text, params object[] data)
        {
            Process(new Message(TraceEventType.Information, MSGBUS_SRC, id, text, data), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine detaillierte Information
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        public void SendVerbose(int id, string text)
        {
            Process(new Message(TraceEventType.Verbose, MSGBUS_SRC, id, text), TRACE_DEPTH);
        }

        /// <summary>
        /// Sendet/verarbeitet eine detaillierte Information
        /// </summary>
        /// <param name="id">Identifikator der Nachricht (ID der Aussage)</param>
        /// <param name="text">Die Nachricht</param>
        /// <param name="data">Daten</param>
        public void SendVerbose(int id, string text, params object[] data)
        {
            Process(new Message(TraceEventType.Verbose, MSGBUS_SRC, id, text, data), TRACE_DEPTH);
        }

        #region IStorable Members

        public void OnStore(IPropertyWriter pw)
        {
            // Only TraceLocation is stored. History, StoreHistory and the coupled sources are not
            // persisted.
            pw.WriteProperty(TRACE_LOCATION, TraceLocation);
        }

        public void OnRestore(IPropertyReader pr)
        {
            // The current value is passed as the fallback, so it stays unchanged when nothing was
            // stored.
            TraceLocation = pr.ReadPropertyAsBoolean(TRACE_LOCATION, TraceLocation);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Repeated calls do nothing. The listener stays in the coupled sources' collections;
            // Process ignores anything it forwards from now on.
            if (disposed)
            {
                return;
            }
            disposed = true;
            GC.SuppressFinalize(this);
            // Wakes a dispatcher blocked in WaitOne so it sees the flag and ends its loop.
            dispatcherEvent.Set();
        }

        ~MessageBus()
        {
            // Also ends the dispatcher thread when the bus is finalized without an explicit
            // Dispose.
            Dispose();
        }

        #endregion
    }
}
