/*
 * Docks a library browser on the left and turns each member drag started in it into a
 * drag-and-drop operation that carries a node factory for that member.
 */
using System;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.Views
{
	class ViewObjectLibrary : AbstractAppView
	{
		public const string ID = "View.ObjectLibrary";

		public override string ViewId
		{
			get { return ID; }
		}

		readonly ClrLibraryBrowser browser;

		public ViewObjectLibrary(GUICore core) 
            : base(core, ID, ViewPosition.Left)
		{
			this.Text = Properties.Resources.ObjectLibrary_Title;
			this.Icon = Properties.Resources.ico_ObjectLib;

			browser = new ClrLibraryBrowser();
			browser.Dock = System.Windows.Forms.DockStyle.Fill;
			browser.MemberDrag += new EventHandler<MemberDragEventArgs>(browser_MemberDrag);
			this.Controls.Add(browser);
		}

		/// <summary>
		/// Builds an ObjectMemberNodeFactory from the dragged member and starts a Move drag on the
		/// control named in the event args, with data prepared by DragAndDropHelper.
		/// </summary>
		private static void browser_MemberDrag(object sender, MemberDragEventArgs e)
		{
			ObjectMemberNodeFactory dataFactory = new ObjectMemberNodeFactory(e.MemberInfo);
			e.Control.DoDragDrop(DragAndDropHelper.StartDragAndDrop(dataFactory), System.Windows.Forms.DragDropEffects.Move);
		}
	}
}
