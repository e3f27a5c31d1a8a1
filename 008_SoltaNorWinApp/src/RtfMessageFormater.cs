/*
 * Builds one growing RTF document from log messages. The constructor writes the header, the font
 * and color tables and the closing brace at once. AppendMessage then renders each accepted message
 * into a fragment and inserts it before that brace, so Rtf yields a complete document at any time,
 * with messages in arrival order. A message is dropped by its Suppress flag, colored by its
 * TraceEventType, and its text is escaped and indented through CorrectAndIndent.
 */
using System;
using System.Diagnostics;
using System.Text;
using SoltaNor.Core;

namespace SoltaNor.WinApp
{
    public class RtfMessageFormater
    {
        public const string RTF_HEAD = "{\\rtf1\\ansi\\ansicpg1252\\deff0";
        public const string RTF_FONTTBL = "{\\fonttbl\r\n{\\f0\\fmodern\\fprq1\\fcharset0 Courier New;}}\r\n";
        /// <summary>
        /// Index 0 is the empty auto-color entry, so \cf1 is the first listed color (black), \cf2
        /// is gray 80,80,80, and so on up to \cf7, pure red, for errors.
        /// </summary>
        public const string RTF_COLORTBL = "{\\colortbl;\r\n\\red0\\green0\\blue0;\r\n\\red80\\green80\\blue80;\r\n\\red128\\green0\\blue0;\r\n\\red64\\green128\\blue192;\r\n\\red0\\green128\\blue0;\r\n\\red255\\green128\\blue0;\r\n\\red255\\green0\\blue0;}\r\n";
        public const string RTF_HEAD2 = "\\viewkind4\\uc1\\pard\\fs20\\f0\r\n";
        public const string RTF_FOOT = "}";

        private const string RTF_PRE = "\\b0\\i0\\cf1";
        private const string RTF_NL = "\\par\r\n";

        private const string RTF_C_DEF = "\\cf1";
        private const string RTF_C_LOC = "\\cf2";
        private const string RTF_C_EXC = "\\cf3";
        private const string RTF_C_VERBOSE = "\\cf4";
        private const string RTF_C_INFO = "\\cf5";
        private const string RTF_C_WARNING = "\\cf6";
        private const string RTF_C_ERROR = "\\cf7";

        private StringBuilder rtf = null;
        private readonly string
            NL = Environment.NewLine;

        private string dateFormat = "yyyy-MM-dd HH:mm:ss";

        public string Rtf { get { return rtf.ToString(); } }
        public string DateFormat { get { return dateFormat; } set { dateFormat = value; } }

        public bool WriteTyp { get; set; }
        public bool WriteMessagText { get; set; }
        public bool WriteLocation { get; set; }
        public bool WriteAdditionalInfo { get; set; }

        public bool SuppressVerbose { get; set; }
        public bool SuppressInfo { get; set; }
        public bool SuppressWarning { get; set; }
        public bool SuppressError { get; set; }

        public RtfMessageFormater()
        {
            WriteAdditionalInfo = true;
            WriteLocation = true;
            WriteMessagText = true;
            WriteTyp = true;

            rtf = new StringBuilder();
            rtf.Append(RTF_HEAD);
            rtf.Append(RTF_FONTTBL);
            rtf.Append(RTF_COLORTBL);
            rtf.Append(RTF_HEAD2);

            // The footer goes in immediately and AppendMessage inserts in front of it, so the
            // brace stays last.
            rtf.Append(RTF_FOOT);

        }

        private string GetTypColor(TraceEventType typ)
        {
            switch (typ)
            {
                case TraceEventType.Information:
                    return RTF_C_INFO;
                case TraceEventType.Warning:
                    return RTF_C_WARNING;
                case TraceEventType.Error:
                    return RTF_C_ERROR;
                case TraceEventType.Verbose:
                    return RTF_C_VERBOSE;
                default:
                    return RTF_C_DEF;
            }
        }

        public bool AppendMessage(Message msg)
        {
            // Only these four types can be filtered, so Critical and other types always pass; a
            // suppressed message leaves the document untouched.
            if ((SuppressVerbose && msg.Typ == TraceEventType.Verbose) ||
                (SuppressInfo && msg.Typ == TraceEventType.Information) ||
                (SuppressWarning && msg.Typ == TraceEventType.Warning) ||
                (SuppressError && msg.Typ == TraceEventType.Error))
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();            
            sb.Append(RTF_PRE);
            // The timestamp comes from the local clock at append time. With the default format the
            // bracketed stamp is 21 characters long, so continuation lines get 22 spaces.
            string datePre = "[" + DateTime.Now.ToString(dateFormat) + "]";
            sb.Append(datePre);
            string preLenAlignBlock = "".PadLeft(datePre.Length + 1, ' ');
            sb.Append(GetTypColor(msg.Typ));

            if (WriteMessagText)
            {
                sb.Append("  \\b ");
                string s = CorrectAndIndent(preLenAlignBlock, msg.Text);
                int firstBreak = s.IndexOf(RTF_NL);
                string typBlock = "";
                if (WriteTyp) typBlock = "  (" + Enum.GetName(msg.Typ.GetType(),msg.Typ) + ")";
                // Only the first line stays bold: \b0 and the type name go in at the first line
                // break, or after the text if it has none. For example, Error text "Load failed",
                // newline, "no file" gives bold "Load failed", then "  (Error)", then the indented
                // second line.
                if (firstBreak >= 0) s = s.Insert(firstBreak, @"\b0" + typBlock);
                sb.Append(s);
                if (firstBreak < 0) sb.Append(@"\b0" + typBlock);
            }

            if (WriteLocation && msg.Location != null)
            {
                sb.Append(RTF_NL);
                sb.Append(RTF_C_LOC);
                sb.Append(preLenAlignBlock);
                sb.Append(" >> ");
                sb.Append(CorrectAndIndent(preLenAlignBlock, msg.Location.ToString()));
            }

            // Each Data item gets its own header line and italic block. The closing dashes are
            // written once after all items, and an empty array adds nothing.
            if (WriteAdditionalInfo && msg.Data != null)
            {                
                foreach (object o in msg.Data)
                {
                    sb.Append(RTF_NL);
                    sb.Append(RTF_C_DEF);
                    sb.Append(preLenAlignBlock);
                    sb.Append(@"------ Additional Info ------\i");
                    sb.Append(RTF_NL);
                    sb.Append(preLenAlignBlock);
                    sb.Append(CorrectAndIndent(preLenAlignBlock, o.ToString()));
                    sb.Append(@"\i0");
                    sb.Append(RTF_NL);
                    sb.Append(preLenAlignBlock);
                }
                if (msg.Data.Length > 0) sb.Append("-----------------------------");
            }

            sb.AppendLine(RTF_NL);
            sb.Append(" ");

            // Length - 2 places the fragment before the line feed that ends the header, the last
            // character ahead of the brace, so each new fragment follows the previous one.
            rtf = rtf.Insert(rtf.Length - RTF_FOOT.Length - 1, sb.ToString());

            return true;
        }

        private string CorrectAndIndent(string indent, string source)
        {
            // Environment.NewLine is folded to \n first so each break counts once. Backslashes are
            // escaped before braces so the added escapes are not doubled, and the \par breaks come
            // last for the same reason.
            string a = source.Replace(NL, "\n");
            a = a.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}");
            return a.Replace("\n", RTF_NL + indent);
        }
        
    }
}
