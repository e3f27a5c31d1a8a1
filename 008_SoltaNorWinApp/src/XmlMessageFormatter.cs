using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using SoltaNor.Core;

namespace SoltaNor.WinApp
{
    /// <summary>
    /// Zum Formatieren von Nachrichten für XML-Dateien
    /// </summary>
    class XmlMessageFormatter
    {
        /// <summary>
        /// Der zu verwendende Writer
        /// </summary>
        private readonly XmlWriter writer;

        /// <summary>
        /// Zählt die Anzahl an gelogten Einträgen
        /// </summary>
        private long cnt = 0;

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        /// <param name="outFile">Speicherpfad und -datei als String</param>
        public XmlMessageFormatter(String outFile)
        {
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Indent = true;
            xws.IndentChars = "  ";
            xws.Encoding = Encoding.UTF8;

            this.writer = XmlWriter.Create(outFile, xws);
            this.InitWriter();
        }

        /// <summary>
        /// Erstellt einen Formatierer, der in einen vorhandenen XmlWriter schreibt
        /// </summary>
        /// <param name="writer">Der zu verwendende Writer.</param>
        public XmlMessageFormatter(XmlWriter writer)
        {
            this.writer = writer;
            this.InitWriter();
        }

        /// <summary>
        /// Beginnt eine XML-Datei im gewünschten Speicherverzeichnis im festgelegten Format
        /// </summary>
        private void InitWriter()
        {
            // The root Log element stays open until Close writes its end tag; a formatter never
            // closed leaves an unterminated document.
            this.writer.WriteStartElement("Log");
            // The save time uses the current culture format.
            this.writer.WriteAttributeString("saved", DateTime.Now.ToString());
        }

        /// <summary>
        /// Schreibt String mit einer Umbruch-Markierung per XmlWriter in die Datei
        /// </summary>
        /// <param name="w">Zu verwendender Writer.</param>
        /// <param name="elementName">Name des untergeordneten Elements.</param>
        /// <param name="text">Zu schreibender String.</param>
        private void WriteStringWithBreaks(XmlWriter w, string elementName, string text)
        {
            w.WriteStartElement(elementName);

            // Each newline becomes an empty Lb element and each segment is trimmed, so "a\r\n b"
            // becomes a, Lb, b; the trim also drops the \r.
            string[] buf = text.Split('\n');
            for (int i = 0; i < buf.Length; ++i)
            {
                if (i > 0)
                {
                    w.WriteStartElement("Lb");
                    w.WriteEndElement();
                }
                w.WriteString(buf[i].Trim());
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Schreibt die Message in die XML-Datei
        /// </summary>
        /// <param name="msg"></param>
        public void WriteMessage(Message msg)
        {
            /*<Log saved="9/27/2011 15:53:27">
            *   <Message id="1">
            *       <Time>09/27/2011 10:57:38</Time>
            *       <Id>300</Id>
            *       <Typ>Information</Typ>
            *       <Source>SoltaNor.Core.NodeFlowGraph`2</Source>
            *       <Text>Knoten 'SocketServer' hinzugefügt.</Text>
            *       <Data><Object>SoltaNor.Nodes.SocketSrv.SocketServerNode</Object></Data>
            *   </Message>
            *   <Message id="2">
            *       <Time>09/27/2011 10:59:31</Time>
            *       <Id>300</Id>
            *       <Typ>Information</Typ>
            *       <Source>SoltaNor.Core.NodeFlowGraph`2</Source>
            *       <Text>Knoten 'Ethernet-Modul' hinzugefügt.</Text>
            *       <Data><Object>SoltaNor.Modules.InOut.BeckhoffTCPWriteNode</Object></Data>
            *   </Message>
		    * </Log>
            */

            // Schreibt das Element 'Message' und ein Attribut
            this.writer.WriteStartElement("Message");
            // Ids start at 0 per formatter and increase by one per message.
            this.writer.WriteAttributeString("id", (cnt++).ToString());

            // Schreibt die Darunterliegenden Kindelernet und die Elementstring untereinander.
            this.writer.WriteElementString("Time", msg.Time.ToString());
            this.writer.WriteElementString("Id", msg.Id.ToString());
            // Enum.GetName returns null for values outside TraceEventType; the element is then
            // empty.
            this.writer.WriteElementString("Typ", Enum.GetName(typeof (TraceEventType), msg.Typ));
            this.writer.WriteElementString("Source", msg.Source);
            this.WriteStringWithBreaks(this.writer, "Text", msg.Text);
            // Location and Data are optional and written only when not null.
            if (msg.Location != null)
                this.WriteStringWithBreaks(this.writer, "Location", msg.Location);

            // Wenn Daten vorhanden sind, in das XML-Dokument schreiben
            if (msg.Data != null)
            {
                this.writer.WriteStartElement("Data");
                foreach (var o in msg.Data)
                {
                    // Null data items are written as the text "null".
                    this.WriteStringWithBreaks(this.writer, "Object", o != null ? o.ToString() : "null");
                }
                this.writer.WriteEndElement();
            }

            this.writer.WriteEndElement();
        }

        /// <summary>
        /// Schliesst das Dokument
        /// </summary>
        public void Close()
        {
            this.writer.WriteEndElement();
            // Closing the writer also closes the caller's writer in the second constructor.
            this.writer.Close();
        }
    }
}
