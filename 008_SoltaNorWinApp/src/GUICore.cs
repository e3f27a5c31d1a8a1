using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Path = System.IO.Path;
using NS_Dock = WeifenLuo.WinFormsUI.Docking;

using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Ext.Visual;
using SoltaNor.WinApp.Views;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Grafische Laufzeitumgebung.
	/// </summary>
	class GUICore : IEnumerable<Document>, IDisposable
	{
		/// <summary>
		/// Haupt-Formular.
		/// </summary>
		private MainForm mainForm;

		/// <summary>
		/// Laufzeitumgebung des Systems.
		/// </summary>
		private readonly IRuntime runtime;

		/// <summary>
		/// Event-Handler für die Node-Events.
		/// </summary>
		private readonly GraphListener graphListener;

		/// <summary>
		/// Portmanager
		/// </summary>
		private readonly ViewPortManager viewPortManager;

		/// <summary>
		/// Liste aller Ansichten.
		/// </summary>
		private readonly Dictionary<string, ViewDescriptor> views;

		/// <summary>
		/// Liste aller Werkzeuge.
		/// </summary>
		private readonly List<IEditorTool> tools;

		/// <summary>
		/// Liste aller geöffneten Dokumente.
		/// </summary>
		private readonly List<Document> documents;

		/// <summary>
		/// Aktuelles Dokument.
		/// </summary>
		private Document lastDoc;

		/// <summary>
		/// Dialog, der alle Eigenschaften anzeigt und veränderbar macht.
		/// </summary>
		private readonly PropertyDialog propDialog;

		/// <summary>
		/// Settings for the primitive renderer.
		/// </summary>
		private readonly PaintSettings paintSettings;

		/// <summary>
		/// Komponente, die die verschiedenen Einstellungen und Eigenschaften
		/// verwaltet und speichert.
		/// </summary>
		private readonly IPropertyStorage propertyStorage;

		/// <summary>
		/// Collection of available assets (component extensions)
		/// </summary>
		private readonly Dictionary<string, object> assets;


		/// <summary>
		/// Collection of available assets (component extensions)
		/// </summary>
        public IDictionary<string, object> Assets
        {
            get { return assets; }
        }

		/// <summary>
		/// Ereignis, das das aktuelle Dokument gewechselt wurde.
		/// </summary>
		public event EventHandler CurrentDocument;

		/// <summary>
		/// Konstruktor der grafischen Laufzeitumgebung.
		/// </summary>
		public GUICore(IRuntime runtime, IPropertyStorage ps,
			IDictionary<string, object> initialAssets)
		{
			// The runtime and storage are kept as given; neither is checked for null here, so a
			// null runtime only fails later when Runtime.Configuration is read.
			this.runtime         = runtime;
			this.propertyStorage = ps;

			// copy assets
			this.assets = new Dictionary<string, object>();
			// Assets are copied into a private dictionary so later changes to the caller's
			// dictionary are not seen; a duplicate key cannot occur here, but a null initialAssets
			// throws before any view exists.
			foreach (KeyValuePair<string, object> e in initialAssets)
			{
				this.assets.Add(e.Key, e.Value);
			}

			// reserve data structures
			this.views     = new Dictionary<string, ViewDescriptor>();
			this.documents = new List<Document>();
			this.tools     = new List<IEditorTool>();

			// create port manager
			this.viewPortManager = new ViewPortManager(this);

			// create listener for graph and node events
			this.graphListener = new GraphListener(this);

			// create property dialog
			this.propDialog = new PropertyDialog();

			// create paint settings
			this.paintSettings = new PaintSettings();

			// initialize standard views
			InitViews();
			// Views are built before tools, and both after the port manager and listener, because
			// each view receives this object in its constructor and may read those members.
			InitTools();
		}
		
		/// <summary>
		/// Componente zu der Liste der initialisierten Ansichten hinzufügen.
		/// </summary>
		private void InitViews()
		{
			InitView(new ViewLog         (this), "&Ereignisse",
				Keys.F8, 7);
			InitView(new ViewInfo        (this), "&Info",
				Keys.F2, 1);
			InitView(new ViewNodeLibrary (this), "&Knotenbibliothek",
				Keys.F3, 2);
			InitView(new ViewPorts       (this), "&Anschlüsse",
				Keys.F4, 3);
			InitView(new ViewNodeControlPanel(this), "K&notensteuerung",
				Keys.F5, 4);
			InitView(new ViewPerformance (this), "&Systemauslastung",
				Keys.F9, 8);
			InitView(new ViewCockpit     (this), "&Cockpit",
				Keys.F6, 5);
			InitView(new ViewObjectLibrary(this), "CLR-&Bibliothek",
				Keys.F7, 6);
			// The shell view is only registered when an "ApplicationCoreShell" asset was supplied,
			// so GetView for its id returns null otherwise.
			if (Assets.ContainsKey("ApplicationCoreShell"))
			{
				InitView(new ViewShell   (this), "Befehl&szeile",
					Keys.F10, 9);
			}
			// A failure while creating the help view is reported and swallowed, so startup
			// continues without it; GetView("View.Help") then returns null and CurrentDoc_NodeHelp
			// would throw.
			try
			{
				InitView(new ViewHelp    (this)); // no visual representation
			}
			catch (Exception ex)
			{
				MessageBox.Show("Fehler beim Erzeugen des Ansicht für die " +
					"Anwendungshilfe.\n\n" + ex,
					"Ansichten initialisieren", MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}
		
		/// <summary>
		/// Eine Ansicht dieser Laufzeitumgebung hinzufügen.
		/// </summary>
		private void InitView(AbstractView view, string caption,
			Keys shortcut, int sortIndex)
		{
			// Views are keyed by their ViewId; registering two views with the same id makes
			// Dictionary.Add throw and aborts construction.
			String id = view.ViewId;
			views.Add(id, new ViewDescriptor(view, caption,
				shortcut, sortIndex));
		}
		
		/// <summary>
		/// Eine Ansicht dieser Laufzeitumgebung hinzufügen.
		/// </summary>
		private void InitView(AbstractView view)
		{
			String id = view.ViewId;
			views.Add(id, new ViewDescriptor(view));
		}
		
		/// <summary>
		/// Erstelle alle Werkzeuge.
		/// </summary>
		private void InitTools()
		{
			tools.Add(new SoltaNor.WinApp.Tools.ToolDefault());
			tools.Add(new SoltaNor.WinApp.Tools.ToolLayout());
		}
		
		/// <summary>
		/// Haupfenster.
		/// </summary>
		internal MainForm MainForm
		{
			get { return mainForm; }
			set { mainForm = value; }
		}
		
		/// <summary>
		/// Einstellungen für den primitiven Graphikausgabemanager.
		/// </summary>
		public PaintSettings PaintSettings
		{
		    get { return paintSettings; }
		}

		/// <summary>
		/// Komponente, die die verschiedenen Einstellungen und Eigenschaften
		/// verwaltet und speichert.
		/// </summary>
		public IPropertyStorage PropertyStorage
		{
			get { return propertyStorage; }
		}
		
		/// <summary>
		/// Hilfsfunktion zur Ansichtbeschreibung in eine Ansicht übersetzen.
		/// </summary>
		private NS_Dock.IDockContent GetContentFromPersistString(
			string persistString)
		{
			foreach (KeyValuePair<string, ViewDescriptor> e in views)
			{
				AbstractView view = e.Value.View;
				// The dock layout file stores the full type name of each content, so a view is
				// matched by type; a name with no registered view returns null and that pane is
				// not restored.
				if (view.GetType().ToString() == persistString)
				{
					return view;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Hilfsfunktion zur Rekonstruktion des DockPanel aus einer
		/// externen Konfiguration (erleichtert Aufrüstung des Frameworks).
		/// </summary>
		private string GetDockPanelConfigFile()
		{
			// Without a settings path the layout is neither saved nor loaded, and
			// RestoreViewStates falls back to the default arrangement.
			if (Runtime.Configuration.SettingsPath == null)
			{
				return null;
			}
			return Path.Combine(Runtime.Configuration.SettingsPath,
				"dockpanel.xml");
		}
		
		/// <summary>
		/// Zustand der Ansichten speichern.
		/// </summary>
		public void StoreViewStates()
		{
			string file = GetDockPanelConfigFile();
			if (file != null)
			{
				MainForm.DockPanel.SaveAsXml(file);
			}
		}
		
		/// <summary>
		/// Zustand der Ansichten wiederherstellen.
		/// </summary>
		public void RestoreViewStates()
		{
			string file = GetDockPanelConfigFile();
			// A missing layout file, as on first start, builds the default layout: library and
			// info docked, ports below info at 0.75 of its pane, control panel below ports at 0.5
			// of that pane.
			if (file != null && System.IO.File.Exists(file))
			{
				MainForm.DockPanel.LoadFromXml(file,
					new NS_Dock.DeserializeDockContent(GetContentFromPersistString));
			}
			else
			{
				// Layout is suspended so the four docking steps are laid out once; each Show
				// relative to a pane needs the pane of the view shown just before it.
				MainForm.DockPanel.SuspendLayout();
				AbstractView libView  = GetView("View.NodeLibrary");
				AbstractView infoView = GetView("View.Info");
				AbstractView portView = GetView("View.Ports");
				AbstractView ctrlView = GetView("View.NodeControlPanel");
				libView.Show(MainForm.DockPanel);
				infoView.Show(MainForm.DockPanel);
				portView.Show(infoView.Pane, NS_Dock.DockAlignment.Bottom,
					0.75);
				ctrlView.Show(portView.Pane, NS_Dock.DockAlignment.Bottom,
					0.5);
				MainForm.DockPanel.ResumeLayout();
			}
		}

		/// <summary>
		/// Dokument diesem Hauptfenster hinzufügen. Das geschieht in der Regel
		/// nachdem ein neuer Graph erzeugt wurde oder beim Laden eines Graphen.
		/// </summary>
		private void AddDocument(Document doc)
		{
			// The document is subscribed before it is shown so its first Selected event, raised
			// when it becomes active, already reaches doc_Selected.
			doc.Disposing += doc_Disposing;
			doc.Selected  += doc_Selected;
			documents.Add(doc);
			doc.Editor.RegisterTools(Tools);
			
			doc.ShowView(MainForm);
		}

		/// <summary>
		/// Dokument aus dem Hauptfenster entfernen.
		/// </summary>
		private void RemoveDocument(Document doc)
		{
			// The selection is cleared before the document leaves the list so property views stop
			// referring to its objects.
			doc.SelectNothing();
			documents.Remove(doc);
			doc.Selected  -= doc_Selected;
			doc.Disposing -= doc_Disposing;
		}

		private void doc_Disposing(object sender, EventArgs e)
		{
			RemoveDocument((Document) sender);
		}
		
		// --- EVENT HANDLING FÜR DOKUMENT'EN ---

		private void CurrentDoc_NodeProperties(object sender,
			EditorNodeEventArgs e)
		{
			if (e.Node is StreamNode)
			{
				ShowPropertyDialog(
					new PropertyWrapper.StreamNodeWrapper(e.Node as StreamNode));
			}
			else
			{
				ShowPropertyDialog(
					new PropertyWrapper.NodeWrapper(e.Node));
			}
		}
		
		private void CurrentDoc_PortProperties(object sender,
			EditorPortEventArgs e)
		{
			if (e.Port is InPort)
			{
				ShowPropertyDialog(
					new PropertyWrapper.InPortWrapper(e.Port as InPort));
			}
			else if (e.Port is OutPort)
			{
				ShowPropertyDialog(
					new PropertyWrapper.OutPortWrapper(e.Port as OutPort));
			}
		}

		private void CurrentDoc_NodeHelp(object sender, EditorNodeEventArgs e)
		{
			// get view
			ViewHelp vh =(ViewHelp) GetView("View.Help");
			vh.HelpView.ShowNodeHelp(e.Node.GetType());
			if (!vh.Visible)
			{
				vh.Show(MainForm.DockPanel);
			}
		}
		
		private void CurrentDoc_ShowSubGraph(object sender,
			SubGraphEventArgs e)
		{
			IGraph subgraph = e.SubGraph.SubGraph;
			Document dest = GetDocumentByGraph(subgraph);

			if (dest != null)
			{
				if (CurrentDoc != dest)
				{
					// subgraph already open switch to the respective tab
					CurrentDoc = dest;
				}
			}
			else
			{
				// visualize the graph ?
				GraphVisualization visualization;
				// A subgraph keeps a visualization extension once attached; it is only created and
				// restored from storage the first time the subgraph is opened.
				if (subgraph.HasExtension("DNVisual:VisualGraph"))
				{
					visualization = (GraphVisualization)
						subgraph.GetExtension("DNVisual:VisualGraph");
				}
				else
				{
					visualization = new GraphVisualization(paintSettings);
					subgraph.AttachExtension(visualization);
					if (subgraph.GraphStorage != null)
					{
						subgraph.GraphStorage.RestoreGraphExtension(subgraph,
							visualization);
					}
				}
				
				// open subgraph in a new document view
				dest = new Document(this, subgraph, paintSettings);
				// AddDocument subscribes Disposing and registers tools again, so a subgraph
				// document gets doc_Disposing twice and its tools registered twice.
				dest.Disposing += doc_Disposing;
				dest.Editor.RegisterTools(Tools);
				dest.IsSubGraph = true;
				AddDocument(dest);
			}
		}

		/// <summary>
		/// Eine Ansicht abfragen.
		/// </summary>
		public AbstractView GetView(string id)
		{
			// Unknown ids return null rather than throwing, so callers must check the result.
			if (!views.ContainsKey(id))
			{
				return null;
			}
			return views[id].View;
		}

		/// <summary>
		/// Ansichtsbeschreibung abfragen.
		/// </summary>
		public ViewDescriptor GetViewDescriptor(String id)
		{
			if (!views.ContainsKey(id))
			{
				return null;
			}
			return views[id];
		}

		/// <summary>
		/// Alle Ansichtsbeschreibungen.
		/// </summary>
		public IEnumerable<ViewDescriptor> ViewDescriptors
		{
		    get { return views.Values; }
		}
		
		/// <summary>
		/// Laufzeitumgebung (Runtime-Objekt).
		/// </summary>
		public IRuntime Runtime
		{
			get { return runtime; }
		}
		
		/// <summary>
		/// Zugriff auf den Portmanager.
		/// </summary>
		public ViewPortManager ViewPortManager
		{
			get { return viewPortManager; }
		}
		
		/// <summary>
		/// Zugriff auf die verschiedenen Dokumente, in denen Graph geöffnet
		/// sind.
		/// </summary>
		public Document GetDocumentByGraph(IGraph graph)
		{
			foreach (Document doc in documents)
			{
				if (doc.Graph == graph)
				{
					return doc;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Eigenschaftsdialog für die sicht- und veränderbarmachung. Dieser
		/// Dialog verfolgt alle ausgewählten Objekt im Editor und liefert
		/// sobald sich eine Selektion ergibt eine Eigenschaftsansicht als
		/// Datagrid.
		/// </summary>
		public void ShowPropertyDialog(object obj)
		{
			propDialog.ShowFor(MainForm, obj);
		}

		/// <summary>
		/// Liste aller Werkzeuge (instance of IEditorTool).
		/// </summary>
		public IEditorTool[] Tools
		{
			// A copy is returned so callers cannot change the internal tool list.
			get { return tools.ToArray(); }
		}
		
		/// <summary>
		/// Wird aufgerufen wenn ein anderes Dokument ausgewählt wird.
		/// </summary>
		private void doc_Selected(object sender, EventArgs e)
		{
			// de-activate old GUI handlers (events)
			if (lastDoc != null)
			{
				lastDoc.NodeHelp -= CurrentDoc_NodeHelp;
				lastDoc.NodeProperties -= CurrentDoc_NodeProperties;
				lastDoc.PortProperties -= CurrentDoc_PortProperties;
				lastDoc.ShowSubGraph -= CurrentDoc_ShowSubGraph;
			}
			// change notification
			lastDoc = (Document)sender;
			// activate new GUI handlers (events)
			if (lastDoc != null)
			{
				lastDoc.NodeHelp += CurrentDoc_NodeHelp;
				lastDoc.NodeProperties += CurrentDoc_NodeProperties;
				lastDoc.PortProperties += CurrentDoc_PortProperties;
				lastDoc.ShowSubGraph += CurrentDoc_ShowSubGraph;
			}

			if (CurrentDocument != null)
			{
				CurrentDocument(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Aktuelles Dokument ändern.
		/// </summary>
		public Document CurrentDoc
		{
			get
			{
				return lastDoc;
			}
			set
			{
				// Setting CurrentDoc runs the same handler swap as a user selection and raises
				// CurrentDocument, even when the value is unchanged or null.
				doc_Selected(value, EventArgs.Empty);
			}
		}

		// --- DOKUMENT FUNKTIONEN ---
		
		/// <summary>
		/// Neuen Graph erzeugen.
		/// </summary>
		public void NewProject()
		{
			IGraph graph = new Graph();
			runtime.Children.Add(graph);
			graph.AttachExtension(new GraphVisualization(paintSettings));
			AddDocument(new Document(this, graph, paintSettings));
			// Dirty is reset after the document is added because attaching the extension and
			// building the view can mark the graph as changed.
			graph.Dirty = false;
		}

		/// <summary>
		/// Graph über den Dateiauswahldialog öffnen.
		/// </summary>
		public void Open()
		{
			OpenFileDialog dlg = new OpenFileDialog();

			if (Runtime.Configuration.ProjectsPath != null)
			{
				dlg.InitialDirectory = Runtime.Configuration.ProjectsPath;
			}
			else
			{
				dlg.InitialDirectory = Environment.GetFolderPath(
					Environment.SpecialFolder.Personal);
			}
			dlg.Filter = "SoltaNor Projekt (*.dyn)|*.dyn";
			DialogResult result = dlg.ShowDialog(MainForm);
			MainForm.Focus();
			if (result == DialogResult.OK)
			{
				Open(dlg.FileName);
			}
		}

		/// <summary>
		/// Graph öffnen und anzeigen.
		/// </summary>
		public void Open(String file)
		{
			XmlGraphStorage gs = new XmlGraphStorage(runtime, file);
			IGraph graph = System.IO.File.Exists(file) ? gs.Restore(new IExtension<IGraph>[] {
				new GraphVisualization(paintSettings)
			}) : null;
			if (graph == null)
			{
				CoreTrace.Error(722, "Der Graph konnte nicht geöffnet werden.");
				return;
			}
			Document doc = new Document(this, graph, paintSettings);
			doc.FileName = file;
			
			Document oldDoc = null;
			// A single untouched empty document is treated as a placeholder and closed after the
			// loaded graph is shown, so opening a file replaces it instead of adding a tab.
			if (documents.Count == 1)
			{
				oldDoc = documents[0];
				if (oldDoc.Graph.Dirty || oldDoc.Graph.Children.Count != 0)
				{
					oldDoc = null;
				}
			}
			// The new document is added before the placeholder is closed so the dock panel never
			// becomes empty in between.
			AddDocument(doc);
			graph.Dirty = false;
			if (oldDoc != null)
			{
				Close(oldDoc);
			}
			// Nodes are activated only after the document exists and the graph is marked clean.
			doc.Graph.ActivateNodes();
		}
		
		/// <summary>
		/// Graph wird geschlossen. Wurden Änderungen am Graph vorgenommen, muss
		/// der Nutzer nachgefragt werden, ob diese verworfen werden sollen.
		/// Bestätigt der Nutzer nicht unternimmt die Funktion nichts.
		/// </summary>
		public bool Close(Document doc)
		{
			if (doc != null)
			{
				// Subgraph documents only close their view; the graph belongs to its parent and is
				// neither saved nor disposed here.
				if (!doc.IsSubGraph)
				{
					if (doc.Graph.Dirty)
					{
						DialogResult result = MessageBox.Show(
							"Der Graph wurde geändert. Wollen Sie die " +
							"Änderungen speichern?", "Graph schließen...",
							MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question);
						if (result == DialogResult.Cancel)
						{
							// Cancel keeps the document open and returns false so callers can stop
							// a wider close.
							return false;
						}
						if (result == DialogResult.Yes)
						{
							doc.Save();
						}
					}
					doc.Graph.Dispose();
					doc.Dispose();
				}
				else
				{
					doc.Dispose();
				}
			}
			// Returns true also for a null document, treating it as nothing to close.
			return true;
		}

		// --- KONTAINER INTERFACES  ---

		public IEnumerator<Document> GetEnumerator()
		{
			return documents.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return documents.GetEnumerator();
		}

		/// <summary>
		/// Release all disposable assets.
		/// </summary>
        public void Dispose()
        {
			// dispose all assets that implement IDisposable
			foreach (object asset in assets.Values)
			{
				// Only assets are disposed; documents, views and graphs are not released here.
				if (asset is IDisposable)
				{
					((IDisposable)asset).Dispose();
				}
			}
        }
	}
}
