/*
 * Collects named properties as string-valued PropertyWrapper entries and later serializes them as
 * XML. The WriteProperty overloads turn primitives into text and flag it as plain.
 * WritePropertyObject and WritePropertyRaw store XML fragments and flag them as xml. WriteToXml
 * then emits one dn:property element per entry, with name and typ attributes. A later write to the
 * same name replaces the earlier entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SoltaNor.Persistence {

    /// <summary>
    /// Implementation of <see cref="IPropertyWriter"/> for XML serialization.
    /// </summary>
    public class XmlPropertyWriter : IPropertyWriter {

        #region class fields 

        /// <summary>
        /// Keyed by property name, so each name appears at most once in the output.
        /// </summary>
        readonly IDictionary<string, PropertyWrapper> props;

        #endregion

        #region construction 

        /// <overloads>
        /// Creates a new instance of the <see cref="XmlPropertyWriter"/> class.
        /// </overloads>
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlPropertyWriter"/> class.
        /// </summary>
        public XmlPropertyWriter() {
            props = new Dictionary<string, PropertyWrapper>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlPropertyWriter"/> class
        /// with a given <see cref="IDictionary{TKey,TValue}"/> of properties.
        /// </summary>
        /// <param name="props">A <see cref="IDictionary{TKey,TValue}"/> of <see cref="PropertyWrapper"/>
        /// instances.</param>
        public XmlPropertyWriter(IDictionary<string, PropertyWrapper> props) {
            // The dictionary is kept by reference, not copied, so WriteProperty calls modify the
            // caller's dictionary and the caller's own changes show up in WriteToXml.
            this.props = props;
        }

        #endregion

        #region public methods 

        public void WriteToXml(XmlWriter w) {
            // Elements follow the dictionary's enumeration order; an empty dictionary writes
            // nothing.
            foreach (PropertyWrapper pw in props.Values) {
                StoreProperty(w, pw);
            }
        }

        #endregion

        #region private methods 

        private void StoreProperty(XmlWriter w, PropertyWrapper pw) {
            Xml.StartEl(w, "property");
            Xml.Attr(w, "name", pw.name);
            // The xml flag decides escaping: raw fragments are inserted unchanged, while base
            // values are escaped by WriteString, e.g. "a<b" becomes "a&lt;b".
            if (pw.xml) {
                Xml.Attr(w, "typ", "xml");
                // WriteRaw performs no checking, so the stored fragment must itself be well-formed
                // for the surrounding document to stay valid.
                w.WriteRaw(pw.value);
            } else {
                Xml.Attr(w, "typ", "base");
                w.WriteString(pw.value);
            }
            Xml.EndEl(w);
        }

        #endregion

        #region IPropertyWriter Members 
        public IDictionary<string, PropertyWrapper> Properties {
            get {
                return props;
            }
        }

        public void WriteProperty(string name, string value) {
            // Indexer assignment overwrites an existing entry with the same name instead of
            // throwing as Add would.
            props[name] = new PropertyWrapper(name, value, false);
        }

        public void WriteProperty(string name, bool value) {
            // XmlConvert produces XSD lexical forms independent of the current culture, e.g. true
            // gives "true" and 1.5 gives "1.5".
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, byte value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, short value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, int value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, long value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, float value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, double value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WriteProperty(string name, decimal value) {
            props[name] = new PropertyWrapper(name, XmlConvert.ToString(value), false);
        }

        public void WritePropertyEnum(string name, object value) {
            // Stores the member name of the boxed enum, e.g. Affection.Removed is stored as
            // "Removed".
            props[name] = new PropertyWrapper(name, Enum.GetName(value.GetType(), value), false);
        }

        public void WritePropertyObject(string name, IXmlSerializable value) {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            // Fragment conformance without an XML declaration yields text that can later be
            // embedded via WriteRaw inside a property element.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            XmlWriter w = XmlWriter.Create(sb, settings);
            value.WriteXml(w);
            // Close flushes buffered output into sb; reading sb before this could miss content.
            w.Close();
            props[name] = new PropertyWrapper(name, sb.ToString(), true);
        }

        public void WritePropertyRaw(string name, string xml) {
            // The fragment is stored unchanged and flagged as xml, so StoreProperty writes it
            // unescaped.
            props[name] = new PropertyWrapper(name, xml, true);
        }

        #endregion
    }
}
