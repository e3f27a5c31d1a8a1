using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.Views
{
	/// <summary>
	/// Basisklasse der Ansichten, die den im aktuellen Dokument selektierten Knoten zeigen. Beim
	/// Wechsel des Dokuments wird die Auswahl zurückgesetzt.
	/// </summary>
	abstract class AbstractNodeView : AbstractAppView
	{
		private Document doc;

		protected AbstractNodeView(GUICore core, string id, ViewPosition initPos)
			: base(core, id, initPos)
		{
			core.CurrentDocument += core_CurrentDocument;
		}

		private void core_CurrentDocument(object sender, EventArgs e)
		{
			if (doc == core.CurrentDoc) return;
			if (doc != null)
				doc.NodeSelect -= doc_NodeSelect;
			doc = core.CurrentDoc;
			if (doc != null)
				doc.NodeSelect += doc_NodeSelect;
			NotifyNodeSelect(null);
		}

		private void doc_NodeSelect(object sender, EditorNodeEventArgs e)
		{
			NotifyNodeSelect(e.Node);
		}

		/// <summary>
		/// Der im aktuellen Dokument selektierte Knoten hat sich geändert (<c>null</c>: keiner).
		/// </summary>
		protected abstract void NotifyNodeSelect(INode n);
	}
}
