/*
 * Docks on the right and stores the core's current document each time the core raises
 * CurrentDocument.
 */
using System;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.WinApp.Views
{
	class ViewRuntimeExplorer : AbstractAppView
	{
		public const string ID = "View.RuntimeExplorer";

		Document doc;

		public override string ViewId
		{
			get { return ID; }
		}

		public ViewRuntimeExplorer(GUICore core)
			: base(core, ID, ViewPosition.Right)
		{
			Text = Properties.Resources.RuntimeExplorer_Title;
			this.Icon = Properties.Resources.ico_Info;
			Width = 256;
			Height = 264;

			this.core.CurrentDocument += new EventHandler(core_CurrentDocument);
		}

		/// <summary>
		/// doc becomes null whenever the core has no current document.
		/// </summary>
		void core_CurrentDocument(object sender, EventArgs e)
		{
			doc = core.CurrentDoc;
		}
	}
}
