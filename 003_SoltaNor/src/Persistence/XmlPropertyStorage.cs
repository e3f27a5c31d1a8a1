/*
 * Keeps named property values in a dictionary that can be filled from XML, read back as typed
 * values and written out again as "property" elements. The read side parses and converts values
 * exactly as XmlPropertyReader does, so the same data can be loaded, changed through WriteProperty
 * and saved in one object. Numbers and booleans are stored as XmlConvert strings so that the typed
 * getters parse them back. Serialized objects and raw markup are stored as XML entries that
 * WriteToXml emits unescaped.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.XPath;

namespace SoltaNor.Persistence {
	public class XmlPropertyStorage : IPropertyStorage {
		readonly IDictionary<string, PropertyWrapper> props;

		public XmlPropertyStorage() {
			props = new Dictionary<string, PropertyWrapper>();
		}

		/// <summary>
		/// The dictionary is shared with the caller rather than copied, as Properties also shows.
		/// </summary>
		public XmlPropertyStorage(IDictionary<string, PropertyWrapper> props) {
			this.props = props;
		}

		/// <summary>
		/// A missing typ attribute counts as "base"; XML entries keep child markup, and a repeated
		/// name overwrites the earlier entry.
		/// </summary>
		public void ReadFromXml(XPathNavigator nav) {
			if (nav == null) {
				throw new NullReferenceException();
			}
			XPathNodeIterator it = Xml.Select(nav, "dn:property");
			while (it.MoveNext()) {
				String name = Xml.SelectSingle(it.Current, "@name").Value;
				XPathNavigator _typ = Xml.SelectSingle(it.Current, "@typ");
				String typ = _typ != null ? _typ.Value : "base";
				String value;
				if (typ == "xml") {
					value = it.Current.InnerXml;
				} else {
					value = it.Current.Value;
				}
				PropertyWrapper pw = new PropertyWrapper(name, value, "xml".Equals(typ));
				props[name] = pw;
			}
		}

		public bool ContainsProperty(string name) {
			return props.ContainsKey(name);
		}

		/// <summary>
		/// The stored marker "#null#" reads back as null.
		/// </summary>
		public string ReadPropertyAsString(string name, string def) {
			if (props.ContainsKey(name)) {
				return props[name].value == "#null#" ? null : props[name].value;
			} else {
				return def;
			}
		}

		/// <summary>
		/// Missing or XML entries give the default; unparsable text throws from XmlConvert.
		/// </summary>
		public bool ReadPropertyAsBoolean(string name, bool def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToBoolean(props[name].value);
			} else {
				return def;
			}
		}

		public byte ReadPropertyAsByte(string name, byte def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToByte(props[name].value);
			} else {
				return def;
			}
		}

		public short ReadPropertyAsInt16(string name, short def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToInt16(props[name].value);
			} else {
				return def;
			}
		}

		public int ReadPropertyAsInt32(string name, int def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToInt32(props[name].value);
			} else {
				return def;
			}
		}

		public long ReadPropertyAsInt64(string name, long def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToInt64(props[name].value);
			} else {
				return def;
			}
		}

		public float ReadPropertyAsSingle(string name, float def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToSingle(props[name].value);
			} else {
				return def;
			}
		}

		public double ReadPropertyAsDouble(string name, double def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToDouble(props[name].value);
			} else {
				return def;
			}
		}

		public decimal ReadPropertyAsDecimal(string name, decimal def) {
			if (props.ContainsKey(name) && !props[name].xml) {
				return XmlConvert.ToDecimal(props[name].value);
			} else {
				return def;
			}
		}

		/// <summary>
		/// Unknown names give the default through the caught ArgumentException.
		/// </summary>
		public Enum ReadPropertyAsEnum(string name, Enum def, Type enumType) {
			Enum val;
			if (props.ContainsKey(name) && !props[name].xml) {
				try {
					val = (Enum)Enum.Parse(enumType, props[name].value);
				} catch (ArgumentException) {
					val = def;
				}
			} else {
				return def;
			}
			return val;
		}

		/// <summary>
		/// def supplies the enum type, so it must be a non-null enum value.
		/// </summary>
		public T ReadPropertyAsEnum<T>(string name, T def) {
			T val;
			if (props.ContainsKey(name) && !props[name].xml) {
				try {
					val = (T)Enum.Parse(def.GetType(), props[name].value);
				} catch (ArgumentException) {
					val = def;
				}
			} else {
				return def;
			}
			return val;
		}

		/// <summary>
		/// Prepends an XML declaration, the counterpart of WritePropertyObject omitting one.
		/// </summary>
		public void ReadPropertyAsObject(string name, IXmlSerializable value) {
			if (props.ContainsKey(name) && props[name].xml &&
					props[name].value != null && props[name].value.Trim().Length > 0) {
				String xml = "<?xml version=\"1.0\"?>\n" + props[name].value;
				StringReader r = new StringReader(xml);
				XmlReader xr = XmlReader.Create(r);
				value.ReadXml(xr);
				xr.Close();
			}
		}

		public string ReadPropertyRaw(string name, string def) {
			if (props.ContainsKey(name)) {
				return props[name].value;
			} else {
				return def;
			}
		}

		/// <summary>
		/// Emits one element per entry in dictionary enumeration order; the caller owns the
		/// surrounding element and the writer.
		/// </summary>
		public void WriteToXml(XmlWriter w) {
			foreach (PropertyWrapper pw in props.Values) {
				StoreProperty(w, pw);
			}
		}

		/// <summary>
		/// XML entries go out unescaped through WriteRaw, so their value must be well-formed
		/// markup; others are escaped by WriteString. Both kinds get a typ attribute, which
		/// ReadFromXml uses to tell them apart again.
		/// </summary>
		void StoreProperty(XmlWriter w, PropertyWrapper pw) {
			Xml.StartEl(w, "property");
			Xml.Attr(w, "name", pw.name);
			if (pw.xml) {
				Xml.Attr(w, "typ", "xml");
				w.WriteRaw(pw.value);
			} else {
				Xml.Attr(w, "typ", "base");
				w.WriteString(pw.value);
			}
			Xml.EndEl(w);
		}



		#region IPropertyWriter Member

		/// <summary>
		/// The live dictionary, not a copy; changes through it show up in WriteToXml.
		/// </summary>
		public IDictionary<string, PropertyWrapper> Properties {
			get {
				return props;
			}
		}

		/// <summary>
		/// Every writer replaces any existing entry of that name; plain strings are stored
		/// unchanged and marked non-XML.
		/// </summary>
		public void WriteProperty(string name, string value) {
			props[name] = new PropertyWrapper(name, value, false);
		}

		public void WriteProperty(string name, bool value) {
			// XmlConvert gives culture-independent text, such as "true" or "1.5", which the
			// matching ReadPropertyAs method parses back.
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
			// Stores the member name; Enum.GetName returns null for a value with no matching
			// member, such as combined flags.
			props[name] = new PropertyWrapper(name, Enum.GetName(value.GetType(), value), false);
		}

		/// <summary>
		/// Serializes the object without an XML declaration into a string and stores it as an XML
		/// entry; ReadPropertyAsObject adds the declaration again when reading.
		/// </summary>
		public void WritePropertyObject(string name, IXmlSerializable value) {
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings1 = new XmlWriterSettings();
			settings1.OmitXmlDeclaration = true;
			XmlWriter w = XmlWriter.Create(sb, settings1);
			value.WriteXml(w);
			w.Close();
			props[name] = new PropertyWrapper(name, sb.ToString(), true);
		}

		/// <summary>
		/// The markup is stored as an XML entry and later written unescaped, so it must be
		/// well-formed.
		/// </summary>
		public void WritePropertyRaw(string name, string xml) {
			props[name] = new PropertyWrapper(name, xml, true);
		}

		#endregion
	}
}
