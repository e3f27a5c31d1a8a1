using System;
using System.Linq;
using System.Windows.Forms;
using SoltaNor.WinApp.Properties;
using SoltaNor.WinApp.PropertyWrapper;
using WeifenLuo.WinFormsUI.Docking;

namespace SoltaNor.WinApp
{
	/// <summary>
	/// Hauptfenster der Entwicklungsumgebung: ein DockPanel für die Dokumente und Ansichten, die
	/// Menüs Datei, Ansicht und Extras und eine Werkzeugleiste.
	/// </summary>
	internal class MainForm : Form
	{
		private readonly GUICore core;
		private readonly DockPanel dockPanel;

		public MainForm(GUICore core)
		{
			this.core = core;
			core.MainForm = this;

			Text = "SoltaNor";
			Icon = Resources.ico_SoltaNors;
			ClientSize = new System.Drawing.Size(1024, 720);

			dockPanel = new DockPanel { Dock = DockStyle.Fill };

			var menu = new MenuStrip();
			// Shortcut keys are set as a property: Mono's constructor that takes them drops them.
			var file = new ToolStripMenuItem("&Datei");
			file.DropDownItems.Add(new ToolStripMenuItem("&Neu", Resources.img_NewDocument, (s, e) => core.NewProject()) { ShortcutKeys = Keys.Control | Keys.N });
			file.DropDownItems.Add(new ToolStripMenuItem("Ö&ffnen...", Resources.img_Open, (s, e) => core.Open()) { ShortcutKeys = Keys.Control | Keys.O });
			file.DropDownItems.Add(new ToolStripMenuItem("&Speichern", Resources.img_Save, (s, e) => WithDocument(d => d.Save())) { ShortcutKeys = Keys.Control | Keys.S });
			file.DropDownItems.Add(new ToolStripMenuItem("Speichern &unter...", null, (s, e) => WithDocument(d => d.SaveAs())));
			file.DropDownItems.Add(new ToolStripMenuItem("S&chließen", null, (s, e) => WithDocument(d => core.Close(d))) { ShortcutKeys = Keys.Control | Keys.F4 });
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(new ToolStripMenuItem(Resources.Menu_Properties, Resources.img_Properties, (s, e) => WithDocument(ShowDocumentProperties)));
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add(new ToolStripMenuItem("&Beenden", null, (s, e) => Close()));
			var view = new ToolStripMenuItem("&Ansicht");
			foreach (ViewDescriptor vd in core.ViewDescriptors.Where(d => d.WithAutoUI).OrderBy(d => d.SortIndex))
			{
				ViewDescriptor descriptor = vd;
				view.DropDownItems.Add(new ToolStripMenuItem(vd.Caption, vd.View.Icon == null ? null : vd.View.Icon.ToBitmap(),
					(s, e) => descriptor.View.Show(dockPanel)) { ShortcutKeys = vd.Shortcut });
			}
			var extras = new ToolStripMenuItem("E&xtras");
			extras.DropDownItems.Add(new ToolStripMenuItem("&Einstellungen...", null, (s, e) =>
			{
				using (var dlg = new SettingsDialog(core)) dlg.ShowDialog(this);
			}));
			menu.Items.AddRange(new ToolStripItem[] { file, view, extras });

			var tools = new ToolStrip();
			tools.Items.Add(new ToolStripButton("Neu", Resources.img_NewDocument, (s, e) => core.NewProject()) { DisplayStyle = ToolStripItemDisplayStyle.Image });
			tools.Items.Add(new ToolStripButton("Öffnen", Resources.img_Open, (s, e) => core.Open()) { DisplayStyle = ToolStripItemDisplayStyle.Image });
			tools.Items.Add(new ToolStripButton("Speichern", Resources.img_Save, (s, e) => WithDocument(d => d.Save())) { DisplayStyle = ToolStripItemDisplayStyle.Image });

			Controls.Add(dockPanel);
			Controls.Add(tools);
			Controls.Add(menu);
			MainMenuStrip = menu;
		}

		/// <summary>
		/// Das DockPanel, in dem Dokumente und Ansichten angezeigt werden.
		/// </summary>
		public DockPanel DockPanel
		{
			get { return dockPanel; }
		}

		/// <summary>
		/// Die beim Start zu öffnende Datei; ohne sie wird ein neuer Graph angelegt.
		/// </summary>
		public string StartupFile { get; set; }

		private void WithDocument(Action<Document> action)
		{
			if (core.CurrentDoc != null) action(core.CurrentDoc);
		}

		private void ShowDocumentProperties(Document doc)
		{
			try
			{
				core.ShowPropertyDialog(new DocumentWrapper(doc));
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format(Resources.MainForm_PropertyDialogShowException, ex.Message),
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			core.RestoreViewStates();
			if (StartupFile != null)
				core.Open(StartupFile);
			else
				core.NewProject();
		}

		/// <summary>
		/// Jedes Dokument wird über den Kern geschlossen; lehnt der Nutzer ab, bleibt das
		/// Fenster offen. Sonst wird der Zustand der Ansichten gespeichert.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel) return;
			foreach (Document doc in core.ToList())
			{
				if (!core.Close(doc))
				{
					e.Cancel = true;
					return;
				}
			}
			core.StoreViewStates();
		}
	}
}
