/*
 * Wraps one shared TraceSource named "Core" in static helpers, one per severity level. Each helper
 * forwards its id and text, or its format and arguments, to TraceEvent. The exception overloads
 * first merge the text and the exception into a single message string.
 */
using System;
using System.Diagnostics;

namespace SoltaNor.Core {
    public static class CoreTrace {
        /// <summary>
        /// Created once per process and shared by every caller; its listeners and switch level come
        /// from the application's configuration for the name "Core", and events below that level
        /// are dropped there.
        /// </summary>
        private static readonly TraceSource traceSource = new TraceSource("Core");

        /// <summary>
        /// Exposed so callers can add listeners or change the switch at run time; such changes
        /// affect every helper in this class.
        /// </summary>
        public static TraceSource TraceSource {
            get { return traceSource; }
        }

        public static void Error(int id, string text) {
            traceSource.TraceEvent(TraceEventType.Error, id, text);
        }

        public static void Error(int id, string format, params object[] args) {
            traceSource.TraceEvent(TraceEventType.Error, id, format, args);
        }

        /// <summary>
        /// The text and the exception's full ToString output (type, message and stack trace) are
        /// joined with a newline into one message, instead of passing the exception as a format
        /// argument.
        /// </summary>
        public static void Error(int id, string text, Exception e) {
            traceSource.TraceEvent(TraceEventType.Error, id,
                string.Format("{0}\n{1}", text, e));
        }

        public static void Warning(int id, string text) {
            traceSource.TraceEvent(TraceEventType.Warning, id, text);
        }

        public static void Warning(int id, string format, params object[] args) {
            traceSource.TraceEvent(TraceEventType.Warning, id, format, args);
        }

        public static void Warning(int id, string text, Exception e) {
            traceSource.TraceEvent(TraceEventType.Warning, id,
                string.Format("{0}\n{1}", text, e));
        }

        public static void Info(int id, string text) {
            traceSource.TraceEvent(TraceEventType.Information, id, text);
        }

        public static void Info(int id, string format, params object[] args) {
            traceSource.TraceEvent(TraceEventType.Information, id, format, args);
        }

        public static void Verbose(int id, string text) {
            traceSource.TraceEvent(TraceEventType.Verbose, id, text);
        }

        public static void Verbose(int id, string format, params object[] args) {
            traceSource.TraceEvent(TraceEventType.Verbose, id, format, args);
        }

        /// <summary>
        /// These two overloads take no id and log with event id 0.
        /// </summary>
        public static void Verbose(string text) {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, text);
        }

        public static void Verbose(string format, params object[] args) {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, format, args);
        }
    }
}
