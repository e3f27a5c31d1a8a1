using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.XPath;
using System.IO;
using SoltaNor.Core;
using SoltaNor.Persistence;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp {
	/// <summary>Control für die Anzeige der Hilfe.</summary>
	internal class HelpControl: UserControl {
		
		private readonly GUICore core;
		private readonly IConfiguration config;
		
		public HelpControl(GUICore core) {
			this.core = core;
			// A null core means the help runs standalone. The configuration is then restored from
			// the "runtime" settings group.
			if (core != null) {
				config = core.Runtime.Configuration;
			} else {
				// Hilfe-Browser im HelpForm erhält kein GUICore (bzw. null), da es unabhängig von
				// der Anwendung direkt von der Konsole aus gestartet oder ganz weggelassen werden kann.
				// Die Konfiguration wird daher selbst aus den Einstellungen gelesen.
				config = new DefaultConfiguration(
				    Program.AppContext.StartupSettings.SystemPath,
				    Program.AppContext.StartupSettings.WorkspacePath);
				SettingsManager sm = new SettingsManager(config.SettingsPath);
				sm.RegisterGroup("runtime");
				sm.ReadAllGroups();
				// This must run before InitializeContentTree and Navigate, because both depend on
				// config.HelpPath.
				config.OnRestore(sm.GetReader("runtime"));
			}
			
			// treeContent is created here, so this must run before InitializeContentTree.
			InitializeComponent();
			InitializeContentTree();
			// Inhaltsverzeichnis laden
			try {
				// Navigate shows its own page for missing files. This catch covers other failures,
				// for example an unusable path.
				Navigate(Path.Combine(HelpPath, RootFile));
			} catch (Exception) {
				// Fenster kann auch ohne Seite geöffnet werden
			}
		}
		
		private string HelpPath {
			get { return config.HelpPath; }
		}
		
		private string AppHP {
			get { return Path.Combine(config.HelpPath, "app"); }
		}
		
		private string CoreHP {
			get { return Path.Combine(config.HelpPath, "core"); }
		}
		
		private string NodesHP {
			get { return Path.Combine(config.HelpPath, "nodes"); }
		}
		
		private string RootFile {
			get { return "index.html"; }
		}
		
		
		#region Hilfeverzeichnis-Initialisierung
		
		/// <summary>
		/// Enthält alle Lernhilfe-Dokumente:<br/>
		/// Es besteht aus 3 Teilen:<br/>
		/// 1. Anwendungssteuerung und Bedienung<br/>
		/// 2. Konzepte<br/>
		/// 3. Knotenbibliothek (Referenz)<br/>
		/// Die ersten beiden Teile werden direkt aus den Verzeichnissen geladen<br/>
		/// Der dritte Teil aus der Datei content.xml<br/>
		/// </summary>
		private void InitializeContentTree() {
			// Home-Page
			treeContent.Nodes.Add(Path.Combine(HelpPath, RootFile), "Allgemeines", "help");
			// Anwendung
			TreeNode tnApp = treeContent.Nodes.Add(Path.Combine(AppHP, RootFile), "Anwendungshilfe", "cat", "cat_sel");
			// Konzepte
			TreeNode tnCon = treeContent.Nodes.Add(Path.Combine(CoreHP, RootFile), "Konzepte", "cat", "cat_sel");
			// Referenz
			TreeNode tnRef = treeContent.Nodes.Add(Path.Combine(NodesHP, RootFile), "Knotenreferenz", "nref", "nref_sel");
			
			// Anwendungshilfe
			ParseDirectory(new DirectoryInfo(AppHP), tnApp, "cat", "page");
			// Konzepte
			ParseDirectory(new DirectoryInfo(CoreHP), tnCon, "cat", "page");
			// Referenz
			LoadNodesContent(tnRef, NodesHP);
		}
		
		/// <summary>Geht einen Verzeichnisbaum zur Hilfeinformation rekursiv durch.</summary>
		/// <param name="dir">aktuelles Verzeichnis</param>
		/// <param name="parent">Elternknoten im TreeView-Kontrolle</param>
		/// <param name="dirImgKey">Schlüssel des Bildes für Verzeichnisse,<br/>
		/// wenn der Schlüssel nicht im TreeView-Kontrolle bekannt ist, wird das Element nicht<br/>
		/// hinzugefügt.</param>
		private void ParseDirectory(DirectoryInfo dir, TreeNode parent, string dirImgKey, string fileImgKey) {
			// A missing directory adds no entries.
			if (!dir.Exists) return;
			// Unterverzeichnisse bearbeiten
			DirectoryInfo[] dirs = dir.GetDirectories();
			foreach (DirectoryInfo d in dirs) {
				// versteckte Verzeichnisse und "media"-Ordner Ausschließen
				// ebenfalls wird Ordner mit dem Namen "design" ausgeschlossen
				if ((d.Attributes & FileAttributes.Hidden) == 0
				    && !d.Name.Equals("media", StringComparison.InvariantCultureIgnoreCase)
				    && !d.Name.Equals("design", StringComparison.InvariantCultureIgnoreCase)
				    && !d.Name.Equals(".svn", StringComparison.InvariantCultureIgnoreCase)
				    && !d.Name.StartsWith("hide_")) {
					// A directory entry points to its index.html even if that file is absent.
					// Navigate then shows the not-found page.
					TreeNode n = parent.Nodes.Add(Path.Combine(d.FullName, RootFile), d.Name);
					if (dirImgKey != null) {
						n.ImageKey = dirImgKey;
						// Both keys must exist in imgLst. For example, "cat" needs "cat_sel".
						n.SelectedImageKey = dirImgKey+"_sel";
					}
					ParseDirectory(d, n, dirImgKey, fileImgKey);
				}
			}
			// Files are added after all subdirectories under the same parent.
			ParseDirectoryForFiles(dir, parent, fileImgKey);
		}
		
		private void ParseDirectoryForFiles(DirectoryInfo dir, TreeNode parent, string imgKey) {
			if (!dir.Exists) return;
			// A three-letter extension pattern also matches longer extensions, so "*.htm" returns
			// .html files too. That is why index.html is filtered below.
			FileInfo[] files1 = dir.GetFiles("*.htm");
			FileInfo[] files2 = dir.GetFiles("*.xml");
			// All .htm files come before all .xml files.
			FileInfo[] files = new FileInfo[files1.Length+files2.Length];
			Array.Copy(files1, files, files1.Length);
			Array.Copy(files2, 0, files, files1.Length, files2.Length);
			foreach (FileInfo f in files) {
				// keine Startseiten und keine als "hide_" maskierten Dateien hinzufügen
				if (!f.Name.Equals("index.html") && !f.Name.StartsWith("hide_")) {
					TreeNode n = parent.Nodes.Add(f.FullName, Path.GetFileNameWithoutExtension(f.Name));
					if (imgKey != null) {
						n.ImageKey = imgKey;
						n.SelectedImageKey = imgKey+"_sel";
					}
				}
			}
		}

		#endregion
		
		/// <summary>Lädt die Lernhilfe aus der Datei content.xml,<br/>
		/// die explizit im Verzeichnis (nodesPath) erwartet wird.<br/>
		/// Dabei wird die XML-Datei gemäß (hc.xsd) validiert.
		/// </summary>
		private void LoadNodesContent(TreeNode parent, string nodesPath) {
			try {
				HelpContentReader r = new HelpContentReader(nodesPath);
				// The reader has already logged the details. This extra message is written only
				// when running inside the application.
				if (r.Error) {
					if (core != null) {
						CoreTrace.Warning(727, Resources.HelpView_NodeReferenceCouldNotBeLoaded);
					}
					return;
				}
				// --- Knotenreferenz aufbauen ---
				TreeNode n;
				foreach (LibraryDescriptor ld in r.Libraries) {
					// The page is the library's File value, the description attribute in
					// content.xml, taken relative to the nodes directory.
					n = parent.Nodes.Add(Path.Combine(NodesHP, ld.File), ld.Name, "nlib", "nlib_sel");
					LoadLibrary(n, ld);
				}
			} catch (FileNotFoundException) {
				CoreTrace.Warning(726, Resources.HelpView_NodeReferenceNotFound+"\n"+Resources.Location+": "+nodesPath);
			}
		}
		
		private void LoadLibrary(TreeNode tn, LibraryDescriptor ld) {
			foreach (GroupDescriptor gd in ld.Groups) {
				TreeNode n = tn.Nodes.Add(Path.Combine(NodesHP, gd.File), gd.Name, "ngroup", "ngroup_sel");
				LoadGroup(n, gd);
			}
		}
		
		private void LoadGroup(TreeNode tn, GroupDescriptor gd) {
			foreach (GroupDescriptor igd in gd.Groups) {
				TreeNode n = tn.Nodes.Add(Path.Combine(NodesHP, igd.File), igd.Name, "ngroup", "ngroup_sel");
				LoadGroup(n, igd);
			}
			// Subgroups come first, then nodes, matching the order HelpContentReader read them.
			foreach (NodeDescriptor nd in gd.Nodes) {
				tn.Nodes.Add(Path.Combine(NodesHP, nd.File), nd.Name, "node", "node_sel");
			}
		}
		
		#region Öffentliche Schnittstelle
		/// <summary>Zeigt die Seite im Pfad target an.</summary>
		/// <param name="target">Seite, die angezeigt werden soll</param>
		public void Navigate(string target) {
			FileInfo info = new FileInfo(target);
			if (info.Exists) {
				web.Navigate("file://" + target);
			} else {
				// Fehlerseite anzeigen
				web.Navigate("about:blank");
				web.DocumentText = "<html><head>\n"
					+ "<title>Seite nicht gefunden.</title>\n</head><body>\n"
					+ "Die Seite wurde nicht gefunden:<br/>\n"
					+ "<pre>file://" + target + "</pre>\n"
					+ "</body></html>\n";
			}
		}
		
		/// <summary>
		/// Lädt die aktuell angezeigte Seite neu.
		/// </summary>
		public void ReloadPage() {
			// Completely reloads from the file instead of any cached copy.
			web.Refresh(WebBrowserRefreshOption.Completely);
		}
		
		/// <summary>
		/// Zeigt den Hilfeeintrag für einen Knoten.
		/// </summary>
		/// <param name="nodeType">Typ des Knotens</param>
		public void ShowNodeHelp(Type nodeType) {
			// Example: type A.B.Node opens nodes\A.B.Node.xml, the same name HelpContentReader
			// uses for reference entries.
			Navigate(Path.Combine(NodesHP, nodeType.FullName + ".xml"));
		}
		#endregion
		
		#region Ereignisbehandlung
		void treeContent_AfterSelect(object sender, TreeViewEventArgs e) {
			// Each tree node's key is the absolute path of its page, so selecting a node opens
			// that file.
			Navigate(e.Node.Name);
		}
		#endregion
		
		#region Automatisch erzeugter Code des Designers für Visual C#
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Splitter splitter;
		private System.Windows.Forms.TreeView treeContent;
		private System.Windows.Forms.ImageList imgLst;
		private System.Windows.Forms.WebBrowser web;

		/// <summary>Disposes resources used by this control.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		
		/// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpControl));
			this.splitter = new System.Windows.Forms.Splitter();
			this.treeContent = new System.Windows.Forms.TreeView();
			this.imgLst = new System.Windows.Forms.ImageList(this.components);
			this.web = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// splitter
			// 
			this.splitter.Location = new System.Drawing.Point(174, 0);
			this.splitter.Name = "splitter";
			this.splitter.Size = new System.Drawing.Size(4, 319);
			this.splitter.TabIndex = 5;
			this.splitter.TabStop = false;
			// 
			// treeContent
			// 
			this.treeContent.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.treeContent.Dock = System.Windows.Forms.DockStyle.Left;
			this.treeContent.ImageIndex = 0;
			this.treeContent.ImageList = this.imgLst;
			this.treeContent.Location = new System.Drawing.Point(0, 0);
			this.treeContent.Name = "treeContent";
			this.treeContent.SelectedImageIndex = 0;
			this.treeContent.Size = new System.Drawing.Size(174, 319);
			this.treeContent.TabIndex = 3;
			this.treeContent.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeContent_AfterSelect);
			// 
			// imgLst
			// 
			this.imgLst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLst.ImageStream")));
			this.imgLst.TransparentColor = System.Drawing.Color.Transparent;
			this.imgLst.Images.SetKeyName(0, "help");
			this.imgLst.Images.SetKeyName(1, "page");
			this.imgLst.Images.SetKeyName(2, "page_sel");
			this.imgLst.Images.SetKeyName(3, "cat");
			this.imgLst.Images.SetKeyName(4, "cat_sel");
			this.imgLst.Images.SetKeyName(5, "nref");
			this.imgLst.Images.SetKeyName(6, "nref_sel");
			this.imgLst.Images.SetKeyName(7, "nlib");
			this.imgLst.Images.SetKeyName(8, "nlib_sel");
			this.imgLst.Images.SetKeyName(9, "ngroup");
			this.imgLst.Images.SetKeyName(10, "ngroup_sel");
			this.imgLst.Images.SetKeyName(11, "node");
			this.imgLst.Images.SetKeyName(12, "node_sel");
			// 
			// web
			// 
			this.web.AllowWebBrowserDrop = false;
			this.web.Dock = System.Windows.Forms.DockStyle.Fill;
			this.web.Location = new System.Drawing.Point(174, 0);
			this.web.MinimumSize = new System.Drawing.Size(20, 20);
			this.web.Name = "web";
			this.web.ScriptErrorsSuppressed = true;
			this.web.Size = new System.Drawing.Size(231, 319);
			this.web.TabIndex = 4;
			// 
			// HelpControl
			// 
			this.Controls.Add(this.splitter);
			this.Controls.Add(this.web);
			this.Controls.Add(this.treeContent);
			this.Name = "HelpControl";
			this.Size = new System.Drawing.Size(405, 319);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
