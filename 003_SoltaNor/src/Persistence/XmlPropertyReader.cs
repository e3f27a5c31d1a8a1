/*
 * Loads named property values from "property" child elements of an XML node and converts them on
 * demand into typed values, falling back to caller-supplied defaults. ReadFromXml fills a
 * name-keyed dictionary, and the getters only read from it. Entries marked as XML keep their inner
 * markup; the typed getters ignore them, and only the string, raw and object reads return them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections.Generic;

namespace SoltaNor.Persistence {
	public class XmlPropertyReader : IPropertyReader {
		readonly IDictionary<string, PropertyWrapper> props;

		public XmlPropertyReader() {
			props = new Dictionary<string, PropertyWrapper>();
		}

		/// <summary>
		/// Uses the caller's dictionary directly, so entries read here are visible to the caller
		/// and the other way round.
		/// </summary>
		public XmlPropertyReader(IDictionary<string, PropertyWrapper> props) {
			this.props = props;
		}

		/// <summary>
		/// A missing typ attribute counts as "base". XML entries keep the markup of their children,
		/// and others keep the concatenated text. A later element with the same name replaces an
		/// earlier one, and entries already present are kept unless a name repeats.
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
		/// The stored marker "#null#" is returned as null; XML entries are returned as their
		/// markup.
		/// </summary>
		public string ReadPropertyAsString(string name, string def) {
			if (props.ContainsKey(name)) {
				return props[name].value == "#null#" ? null : props[name].value;
			} else {
				return def;
			}
		}

		/// <summary>
		/// Missing and XML entries give the default; text XmlConvert can't parse throws
		/// FormatException. For example "true" or "1" give true, while "yes" throws.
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
		/// A name Enum.Parse rejects gives the default; a numeric string such as "5" parses even if
		/// no member has that value.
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
		/// The enum type comes from def at run time, so def must be a non-null enum value.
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
		/// Only non-blank XML entries are read; the XML declaration is prepended and the reader
		/// handed to value.ReadXml, otherwise value is left untouched.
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

		/// <summary>
		/// Unlike ReadPropertyAsString, the "#null#" marker is returned as it is.
		/// </summary>
		public string ReadPropertyRaw(string name, string def) {
			if (props.ContainsKey(name)) {
				return props[name].value;
			} else {
				return def;
			}
		}
	}
}
