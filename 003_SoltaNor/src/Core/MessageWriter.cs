using System;
using System.Diagnostics;
using System.Text;
using System.IO;

namespace SoltaNor.Core
{
    /// <summary>
    /// Writes messages to a specific output stream.
    /// </summary>
    public class MessageWriter
    {
        /// <summary>
        /// Used both to break lines and to find breaks inside texts that must be indented.
        /// </summary>
        private static readonly string nl = Environment.NewLine;

        private const ConsoleColor DEFAULT_COLOR = ConsoleColor.DarkGray;
        private const ConsoleColor VERBOSE_COLOR = ConsoleColor.Gray;
        private const ConsoleColor INFO_COLOR = ConsoleColor.White;
        private const ConsoleColor WARNING_COLOR = ConsoleColor.Yellow;
        private const ConsoleColor ERROR_COLOR = ConsoleColor.Red;
        private const ConsoleColor CRITICAL_COLOR = ConsoleColor.Magenta;

        private readonly TextWriter writer;
        private readonly bool console;
        private ConsoleColor tmpColor;

        /// <summary>
        /// Passed unchecked to DateTime.ToString, so an invalid pattern throws when a message is
        /// written.
        /// </summary>
        private string dateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Constructor with a specific destination.
        /// </summary>
        /// <param name="w">Destination for the messages, must not be null.</param>
        public MessageWriter(TextWriter w)
        {
            WriteTimeStamp = true;
            WriteMessagText = true;
            WriteLocation = true;
            WriteData = true;
            console = false;
            writer = w;
        }

        /// <summary>
        /// Constructor for writing to console.
        /// </summary>
        public MessageWriter()
        {
            WriteTimeStamp = true;
            WriteMessagText = true;
            WriteLocation = true;
            WriteData = true;
            console = true;
            writer = Console.Out;
        }

        /// <summary>
        /// A custom date format to use for writing time stamps.
        /// </summary>
        public string DateFormat
        {
            get
            {
                return dateFormat;
            }
            set
            {
                dateFormat = value;
            }
        }

        /// <summary>
        /// Use true to write a time stamp for each output.
        /// </summary>
        public bool WriteTimeStamp { get; set; }

        /// <summary>
        /// Use true to write the message text for each output.
        /// </summary>
        public bool WriteMessagText { get; set; }

        /// <summary>
        /// Use true to write any stack location info that is available.
        /// </summary>
        public bool WriteLocation { get; set; }

        /// <summary>
        /// Use true to write any additional data objects that the message contains.
        /// </summary>
        public bool WriteData { get; set; }

        /// <summary>
        /// Supresses the output of any verbose messages if set to true;
        /// </summary>
        public bool SuppressVerbose { get; set; }

        /// <summary>
        /// Supresses the output of any information messages if set to true;
        /// </summary>
        public bool SuppressInformation { get; set; }

        /// <summary>
        /// Supresses the output of any warning messages if set to true;
        /// </summary>
        public bool SuppressWarning { get; set; }

        /// <summary>
        /// Supresses the output of any error messages if set to true;
        /// </summary>
        public bool SuppressError { get; set; }

        /// <summary>
        /// Writes a message. The configuration values of this instance specify how the
        /// output will be formatted.
        /// </summary>
        /// <param name="msg">Message to write.</param>
        public void WriteMessage(Message msg)
        {
            // Critical messages and all other event types cannot be suppressed; a writer built
            // with null silently drops everything.
            if (writer == null ||
                SuppressVerbose && msg.Typ == TraceEventType.Verbose ||
                SuppressInformation && msg.Typ == TraceEventType.Information ||
                SuppressWarning && msg.Typ == TraceEventType.Warning ||
                SuppressError && msg.Typ == TraceEventType.Error)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
                        

            sb.Append("[");
            // Prefix such as "[Warning] ", then an optional "[2024-01-31 12:00:00] " time stamp.
            sb.Append(Enum.GetName(msg.Typ.GetType(), msg.Typ));
            sb.Append("] ");

            if (WriteTimeStamp)
            {
                sb.Append("[");
                sb.Append(DateTime.Now.ToString(dateFormat));
                sb.Append("] ");
            }

            // Continuation lines are indented by the prefix width so they line up under the
            // message text, e.g. 10 spaces after "[Warning] ".
            string indent = "".PadLeft(sb.Length, ' ');

            if (WriteMessagText)
            {
                sb.Append(CorrectAndIndent(indent, msg.Text));
            }

            if (WriteLocation && msg.Location != null)
            {
                sb.Append(nl);
                sb.Append(indent);
                sb.Append(">> ");
                sb.Append(msg.Location);
            }

            if (WriteData && msg.Data != null)
            {
                // Every data object gets its own "Additional" block; a null element is written empty
                // (e.g. the help path a failed check has cleared).
                foreach (object o in msg.Data)
                {
                    sb.Append(nl);
                    sb.Append(indent);
                    sb.Append("------- Additional -------");
                    sb.Append(nl);
                    sb.Append(indent);
                    sb.Append(CorrectAndIndent(indent, Convert.ToString(o)));
                }
            }

            sb.Append(nl);

            // The whole message is built first and written in one call, so the colour change
            // covers exactly this message.
            Begin(msg.Typ);
            writer.Write(sb.ToString());
            End();
        }

        /// <summary>
        /// Platform line breaks are replaced first; the second pass then catches bare "\n" breaks.
        /// On Windows it also matches the "\n" already inserted by the first pass, which adds extra
        /// indentation after those breaks.
        /// </summary>
        private string CorrectAndIndent(string indent, string source)
        {
            return source.Replace(nl, nl + indent).Replace("\n", nl + indent);
        }

        /// <summary>
        /// Colours only apply to console output; the previous colour is saved so End can restore
        /// it.
        /// </summary>
        private void Begin(TraceEventType typ)
        {
            if (!console)
            {
                return;
            }

            // tmpColor is a single field, so concurrent writes on one instance could restore the
            // wrong colour.
            tmpColor = Console.ForegroundColor;

            switch (typ)
            {
                case TraceEventType.Information:
                    Console.ForegroundColor = INFO_COLOR;
                    break;
                case TraceEventType.Warning:
                    Console.ForegroundColor = WARNING_COLOR;
                    break;
                case TraceEventType.Error:
                    Console.ForegroundColor = ERROR_COLOR;
                    break;
                case TraceEventType.Critical:
                    Console.ForegroundColor = CRITICAL_COLOR;
                    break;
                case TraceEventType.Verbose:
                    Console.ForegroundColor = VERBOSE_COLOR;
                    break;
                default:
                    Console.ForegroundColor = DEFAULT_COLOR;
                    break;
            }
        }

        private void End()
        {
            if (!console)
            {
                return;
            }

            Console.ForegroundColor = tmpColor;
        }
    }
}
