/*
 * A serializable value that records one trace event: its kind, source, id, text, optional location
 * and extra data, stamped with the local time at which it was built. All fields are read-only
 * except the location. The two shorter constructors chain into the full one, leaving location null
 * and, in the shortest, data null too.
 */
using System;
using System.Diagnostics;

namespace SoltaNor.Core {
    [Serializable]
    public struct Message {
        private readonly TraceEventType typ;
        private readonly string source;
        private readonly DateTime time;
        private readonly int id;
        private readonly string text;
        /// <summary>
        /// This is the only field without readonly, so Location can be filled in later; because
        /// Message is a struct, the setter changes only the copy it is called on.
        /// </summary>
        private string location;
        private readonly object[] data;

        public TraceEventType Typ {
            get { return typ; }
        }

        public DateTime Time {
            get { return time; }
        }

        public int Id {
            get { return id; }
        }

        public string Source {
            get { return source; }
        }

        public string Text {
            get { return text; }
        }

        public string Location {
            get { return location; }
            set { location = value; }
        }

        public object[] Data {
            get { return data; }
        }

        public Message(
            TraceEventType typ, string source, int id, string text, string location, params object[] data) {
            // DateTime.Now gives local time, captured when the message is constructed rather than
            // when it is logged.
            time = DateTime.Now;
            this.typ = typ;
            this.source = source;
            this.id = id;
            this.text = text;
            this.location = location;
            // The array reference is stored as passed, so later changes to the caller's array show
            // through Data.
            this.data = data;
        }

        public Message(
            TraceEventType typ, string source, int id, string text, params object[] data)
            : this(typ, source, id, text, null, data) {}

        public Message(
            TraceEventType typ, string source, int id, string text)
            : this(typ, source, id, text, null, null) {}
    }
}
