/*
 * Reads the help table of contents from content.xml in a given folder into a tree of library,
 * group and node descriptors. The constructor does all the work: it loads the file, validates it
 * against a schema, then walks the hc:lib elements, their hc:group elements recursively, and each
 * group's hc:node entries. Each node entry names a separate XML file, and that file's caption
 * becomes the node's display name. Callers check Error before using Libraries, which stays empty
 * when parsing or validation fails.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Collections.Generic;
using System.IO;
using SoltaNor.Core;
using SoltaNor.Persistence;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp {
	/// <summary>Verwalten des Inhaltsverzeichnisses.</summary>
	public class HelpContentReader {
		
		private readonly string path;
		/// <summary>
		/// Set by XmlValidationError during CheckValidity and by the XmlException handler; callers
		/// read it through Error.
		/// </summary>
		private bool xmlError = false;
		
		// Content
		private readonly IList<LibraryDescriptor> libraries =
		    new List<LibraryDescriptor>();
		
		#region Konstruktor
		
		public HelpContentReader(string path) {
			this.path = path;
			// Prüfen, ob Inhalt vorhanden
			string @file = Path.Combine(path, "content.xml");
			FileInfo info = new FileInfo(@file);
			if (!info.Exists) {
				// A missing content.xml is the only case reported by exception; parse and schema
				// errors are reported through Error instead.
				throw new FileNotFoundException();
			}
			// Verzeichnis einlesen (mit Schema-Validation)
			XmlReader reader = null;
			XPathDocument doc = null;
			XPathNavigator current = null;
			XPathNavigator contentNav = null;
			try {
				reader = XmlReader.Create(@file);
				doc = new XPathDocument(reader);
				// The XPathDocument holds the whole content in memory, so the reader can be closed
				// before navigating.
				reader.Close();
				reader = null;
				current = doc.CreateNavigator();
				// Validation errors do not throw here; each one goes to XmlValidationError, which
				// sets xmlError, so the flag is checked right after.
				current.CheckValidity(Xml.Schemas, XmlValidationError);
				// On validation failure the constructor returns with libraries left empty.
				if (xmlError) return;
			} catch (XmlException e) {
				xmlError = true;
				CoreTrace.Warning(723, Resources.HelpContentReader_ErrorWhileReadingNodeReference, e);
				return;
			}
			contentNav = Xml.SelectSingle(current, "//hc:content");
			// Inhalte einlesen
			ReadContent(contentNav);
			xmlError = false;
		}
		#endregion
		
		private void ReadContent(XPathNavigator contentNav) {
			XPathNodeIterator iter = Xml.Select(contentNav, "hc:lib");
			while (iter.MoveNext()) {
				ReadLibrary(iter.Current);
			}
		}
		
		private void ReadLibrary(XPathNavigator libNav) {
			string name = Xml.SelectSingle(libNav, "@caption").Value;
			// The description attribute is passed as the descriptor's second constructor argument,
			// so it ends up in the File property.
			string desc = Xml.SelectSingle(libNav, "@description").Value;
			// Bibliothek hinzufügen
			LibraryDescriptor iLib = new LibraryDescriptor(name, desc);
			libraries.Add(iLib);
			
			// Gruppen einlesen
			XPathNodeIterator iterGroups = Xml.Select(libNav, "hc:group");
			while (iterGroups.MoveNext()) {
				ReadGroup(iterGroups.Current, iLib);
			}
		}
		
		/// <summary>
		/// parent is either a LibraryDescriptor or an enclosing GroupDescriptor, both implementing
		/// IGroupDescriptorCollection, so groups can nest as deep as the document does.
		/// </summary>
		private void ReadGroup(XPathNavigator groupNav, IGroupDescriptorCollection parent) {
			string name = Xml.SelectSingle(groupNav, "@caption").Value;
			string desc = Xml.SelectSingle(groupNav, "@description").Value;
			// Gruppe hinzufügen
			GroupDescriptor iGroup = new GroupDescriptor(name, desc);
			parent.AddGroupDescriptor(iGroup);
			
			// Gruppen einlesen
			XPathNodeIterator iterGroups = Xml.Select(groupNav, "hc:group");
			// Each subgroup is built completely, including its own subgroups and nodes, before its
			// next sibling is read.
			while (iterGroups.MoveNext()) {
				ReadGroup(iterGroups.Current, iGroup);
			}
			// Knoten einlesen
			iterGroups = Xml.Select(groupNav, "hc:node");
			while (iterGroups.MoveNext()) {
				ReadNode(iterGroups.Current, iGroup);
			}
		}
		
		private void ReadNode(XPathItem nodeNav, GroupDescriptor gd) {
			// The node element's text is a type name; e.g. " Ns.Filter " becomes "Ns.Filter.xml",
			// a file expected in the same folder as content.xml.
			string type = nodeNav.Value.Trim();
			string desc = type + ".xml";
			string name = GetNodeCaption(desc); //Name einlesen
			// Nodes without a readable caption are left out; for read errors GetNodeCaption has
			// already logged a warning.
			if (name != null) {
				gd.AddNodeDescriptor(new NodeDescriptor(name, desc));
			}
		}
		
		/// <summary>Liest die Überschrift einer Knotenreferenz.</summary>
		private string GetNodeCaption(string file) {
			XmlReader reader;
			string name = null;
			try {
				reader = XmlReader.Create(Path.Combine(path, file));
				// Takes the first caption element inside the first node element; if either is
				// missing, name stays null.
				if (reader.ReadToFollowing("node") && reader.ReadToDescendant("caption")) {
					name = reader.ReadElementContentAsString();
				}
				reader.Close();
				return name;
			} catch (Exception ex) {
				// Any failure, such as a missing file, is logged and turned into null, so one bad
				// node does not stop the rest of the table of contents.
				CoreTrace.Warning(724, "Fehler beim Lesen einer Knotenbeschreibung.", ex);
				return null;
			}
		}
		
		#region Öffentliche Schnittstelle
		/// <returns>Gibt alle Bibliotheken als Liste zurück.</returns>
		public IList<LibraryDescriptor> Libraries {
			// Returns the internal list itself, so changes made by a caller affect this reader.
			get { return libraries; }
		}
		#endregion
		
		private void XmlValidationError(object sender, ValidationEventArgs e) {
			xmlError = true;
			CoreTrace.Warning(725, e.Message, e.Exception);
		}
		
		/// <summary>Prüft, ob bei der Analyse des Inhaltsverzeichnisses Fehler
		/// aufgetreten sind.
		/// </summary>
		public bool Error {
			// True only if content.xml could not be parsed or failed validation; a missing file
			// throws instead, and skipped nodes do not count.
			get { return xmlError; }
		}
	}
	
	#region Datenklassen
	
	/// <summary>Beschreibt eine Bibliothek im Inhaltsverzeichnis.</summary>
	public class LibraryDescriptor: IGroupDescriptorCollection {
		
		private readonly string name;
		private readonly string file;
		/// <summary>
		/// Groups in document order; a library holds only groups, no nodes directly.
		/// </summary>
		private readonly IList<GroupDescriptor> groups =
		    new List<GroupDescriptor>();
		
		public LibraryDescriptor(string name, string file) {
			this.name = name;
			this.file = file;
		}
		
		public void AddGroupDescriptor(GroupDescriptor gd) {
			groups.Add(gd);
		}
		
		/// <returns>Gibt den Namen der Bibliothek zurück.</returns>
		public string Name {
			get { return name; }
		}
		
		/// <returns>Gibt den Dateinamen der Seite zurück.</returns>
		public string File {
			get { return file; }
		}
		
		/// <returns>Gibt die Liste aller Gruppen zurück.</returns>
		public IList<GroupDescriptor> Groups {
			get { return groups; }
		}
	}
	
	/// <summary>Beschreibt eine Gruppe im Inhaltsverzeichnis.</summary>
	public class GroupDescriptor: IGroupDescriptorCollection {
		
		private readonly string name;
		private readonly string file;
		private readonly IList<NodeDescriptor> nodes =
		    new List<NodeDescriptor>();
		/// <summary>
		/// Subgroups filled by ReadGroup's recursion, kept apart from the node list.
		/// </summary>
		private readonly IList<GroupDescriptor> groups =
		    new List<GroupDescriptor>();
		
		public GroupDescriptor(string name, string file) {
			this.name = name;
			this.file = file;
		}
		
		public void AddNodeDescriptor(NodeDescriptor nd) {
			nodes.Add(nd);
		}
		
		public void AddGroupDescriptor(GroupDescriptor gd) {
			groups.Add(gd);
		}
		
		/// <returns>Gibt den Namen der Gruppe zurück.</returns>
		public string Name {
			get { return name; }
		}
		
		/// <returns>Gibt den Dateinamen der Seite zurück.</returns>
		public string File {
			get { return file; }
		}
		
		/// <returns>Gibt die Liste aller Knoten der Gruppe zurück.</returns>
		public IList<NodeDescriptor> Nodes {
			get { return nodes; }
		}
		
		/// <returns>Gibt die Liste aller Gruppen zurück.</returns>
		public IList<GroupDescriptor> Groups {
			get { return groups; }
		}
	}
	
	/// <summary>Beschreibt einen Knoten im Inhaltsverzeichnis.</summary>
	public class NodeDescriptor {

		private readonly string name;
		private readonly string file;
		
		public NodeDescriptor(string name, string file) {
			this.name = name;
			this.file = file;
		}
		
		/// <returns>Gibt den Namen des Knotens zurück.</returns>
		public string Name {
			get { return name; }
		}
		
		/// <returns>Gibt den Dateinamen der Seite zurück.</returns>
		public string File {
			get { return file; }
		}
	}
	#endregion
}
