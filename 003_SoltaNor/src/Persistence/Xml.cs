using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace SoltaNor.Persistence {

    /// <summary>
    /// This Class is the global entry point for SoltaNors.org XML services.
    /// </summary>
    public static class Xml {

        #region namespaces 

        #region globars 

        public static readonly string NS;

        public static readonly string NS_d;

        public static readonly string NS_hc;

        /// <summary>
        /// The Schema Caching container for SoltaNors.org XML services.
        /// </summary>
        public static readonly XmlSchemaSet Schemas;

        /// <summary>
        /// Fixed prefix map for XPath queries: dn, descr and hc map to the three SoltaNors
        /// namespaces.
        /// </summary>
        class NamespaceResolver : IXmlNamespaceResolver {

            IDictionary<string, string> nsResolver;

            IDictionary<string, string> NsResolver {
                get {
                    // Built on first use. LookupNamespace throws KeyNotFoundException for any
                    // other prefix, instead of returning null.
                    if (nsResolver == null) {
                        nsResolver = new Dictionary<string, string>();
                        nsResolver.Add("dn", NS);
                        nsResolver.Add("descr", NS_d);
                        nsResolver.Add("hc", NS_hc);
                    }
                    return nsResolver;
                }
            }

            /// <summary>
            /// The scope argument is ignored; the same three mappings are returned for every scope.
            /// </summary>
            public IDictionary<string, string> GetNamespacesInScope(XmlNamespaceScope scope) {
                return NsResolver;
            }

            public string LookupNamespace(string prefix) {
                return NsResolver[prefix];
            }

            public string LookupPrefix(string namespaceName) {
                foreach (KeyValuePair<string, string> entry in NsResolver) {
                    if (entry.Value.Equals(namespaceName)) {
                        return entry.Key;
                    }
                }
                return null;
            }
        }

        private static readonly IXmlNamespaceResolver Resolver;

        #endregion

        /// <summary>
        /// The field order matters: AddSchema reads Schemas, and the namespace strings must be set
        /// before the resolver or schemas use them.
        /// </summary>
        static Xml() {
            NS = "http://soltanors.torriren.de";
            NS_d = "http://soltanors.torriren.de/description";
            NS_hc = "http://soltanors.torriren.de/helpcontent";
            Schemas = new XmlSchemaSet();
            Resolver = new NamespaceResolver();
            // An embedded schema that fails to parse or compile throws here and makes the type
            // initializer fail, so every later use of Xml throws TypeInitializationException.
            AddSchema(NS, Properties.Resources.SchemaProject);
            AddSchema(NS_d, Properties.Resources.SchemaDescription);
            AddSchema(NS_hc, Properties.Resources.SchemaHelpContent);
            Schemas.Compile();
        }

        /// <summary>
        /// This method causes the static constructor of <see cref="Xml"/> class to run.
        /// </summary>
		public static void Init() {
		}

        private static void AddSchema(string ns, string schemaContent) {
            using (StringReader reader = new StringReader(schemaContent)) {
                // The schema's target namespace must match ns, or XmlSchemaSet.Add throws.
                XmlReader xr = XmlReader.Create(reader);
                Schemas.Add(ns, xr);
                xr.Close();
            }
        }

        public static XPathNodeIterator Select(XPathNavigator nav, string exp) {
            // Prefixed XPath such as "dn:graph" only resolves through Resolver, because the
            // navigator has no prefixes of its own.
            return nav.Select(exp, Resolver);
        }

        public static XPathNavigator SelectSingle(this XPathNavigator nav, string exp) {
            return nav.SelectSingleNode(exp, Resolver);
        }

        #endregion

        #region Store methods 

        /// <summary>
        /// Writes an element with a value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="name">The name of the element.</param>
        /// <param name="value">The value of the element.</param>
        public static void El(this XmlWriter w, string name, object value) {
            StartEl(w, name);
            Value(w, value);
            EndEl(w);
        }

        /// <summary>
        /// Writes the start of an element and opens it for a value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="name">The name of the element.</param>
        public static void StartEl(this XmlWriter w, string name) {
            // Every element is written in the dn namespace with the dn prefix; callers give only
            // the local name.
            w.WriteStartElement("dn", name, NS);
        }

        /// <summary>
        /// Ends an element.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        public static void EndEl(this XmlWriter w) {
            w.WriteEndElement();
        }

        /// <summary>
        /// Writes an attribute with a value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="name">The name of the attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        public static void Attr(this XmlWriter w, string name, object value) {
            // Attributes are written with no namespace.
            w.WriteStartAttribute(name);
            Value(w, value);
            w.WriteEndAttribute();
        }

        /// <summary>
        /// Writes an attribute.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The value of the attribute.</param>
        public static void Value(XmlWriter w, object value) {
            // Null is rejected instead of being written as empty, so an optional value must be
            // left out by the caller.
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            if (value is string) {
                Value(w, (string)value);
                return;
            }
            if (value is bool) {
                Value(w, (bool)value);
                return;
            }
            // byte and short are widened to int because XmlWriter.WriteValue has no overloads for
            // them; the text written is the same.
            if (value is byte) {
                Value(w, Convert.ToInt32((byte)value));
                return;
            }
            if (value is short) {
                Value(w, Convert.ToInt32((short)value));
                return;
            }
            if (value is int) {
                Value(w, (int)value);
                return;
            }
            if (value is long) {
                Value(w, (long)value);
                return;
            }
            if (value is float) {
                Value(w, (float)value);
                return;
            }
            if (value is double) {
                Value(w, (double)value);
                return;
            }
            if (value is decimal) {
                Value(w, (decimal)value);
                return;
            }
            if (value is DateTime) {
                Value(w, (DateTime)value);
                return;
            }
            // Enums are checked before IXmlSerializable and after the primitive types; boxed enums
            // would not match the earlier checks.
            if (value is Enum) {
                Value(w, (Enum)value);
                return;
            }
            if (value is IXmlSerializable) {
                Value(w, (IXmlSerializable)value);
                return;
            }
            // Any other type, such as char or uint, throws with a German message.
            throw new ArgumentException(
                "Der Datentyp '" + value.GetType().FullName + "' wird nicht unterstützt.");
        }

        /// <summary>
        /// Writes a bool value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The bool value.</param>
        public static void Value(XmlWriter w, bool value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The <see cref="DateTime"/> value.</param>
        public static void Value(XmlWriter w, DateTime value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a decimal value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The decimal value.</param>
        public static void Value(XmlWriter w, decimal value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a double value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The double value.</param>
        public static void Value(XmlWriter w, double value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a int value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The int value.</param>
        public static void Value(XmlWriter w, int value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a long value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The long value.</param>
        public static void Value(XmlWriter w, long value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a float value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The float value.</param>
        public static void Value(XmlWriter w, float value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a string value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The string value.</param>
        public static void Value(XmlWriter w, string value) {
            w.WriteValue(value);
        }

        /// <summary>
        /// Writes a <see cref="IXmlSerializable"/> object.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The <see cref="IXmlSerializable"/> object.</param>
        public static void Value(XmlWriter w, IXmlSerializable value) {
            value.WriteXml(w);
        }

        /// <summary>
        /// Writes a <see cref="Enum"/> value.
        /// </summary>
        /// <param name="w">The current <see cref="XmlWriter"/>.</param>
        /// <param name="value">The <see cref="Enum"/> value.</param>
        public static void Value(XmlWriter w, Enum value) {
            // Writes the member name. An undefined numeric value gives null, which WriteValue
            // rejects.
            w.WriteValue(Enum.GetName(value.GetType(), value));
        }

        #endregion

    }
}
