/*
 * Docks a cockpit panel on the left and keeps the panel's graph in step with whichever document
 * the core reports as current.
 */
using System;
using SoltaNor.Ext.Cockpit;

namespace SoltaNor.WinApp.Views
{
	class ViewCockpit : AbstractAppView
	{
		public const string ID = "View.Cockpit";

		public override string ViewId
		{
			get { return ID; }
		}

		readonly CockpitPanel cockpitPanel;

		public ViewCockpit(GUICore core)
			: base(core, ID, ViewPosition.Left)
		{
			this.Text = Properties.Resources.Cockpit_Title;
			this.Icon = Properties.Resources.ico_Cockpit;
			Width = 256;
			Height = 512;

			core.CurrentDocument += new EventHandler(core_CurrentDocument);

			cockpitPanel = new CockpitPanel();
			cockpitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Controls.Add(cockpitPanel);
		}

		/// <summary>
		/// Runs on each CurrentDocument event; when the core has no current document, the panel's
		/// graph is set to null rather than keeping the old one.
		/// </summary>
		void core_CurrentDocument(object sender, EventArgs e)
		{
			cockpitPanel.Graph = core.CurrentDoc != null ? core.CurrentDoc.Graph : null;
		}
	}
}
