/*
 * Creates a dockable view for every view-port extension a node carries and tracks these views in a
 * list. CheckNode wraps each extension in a NodeViewPort, shows it in the main form's dock panel
 * and subscribes to its Destroy event, which removes it from the list again when its extension
 * detaches. NodeViewPort mirrors its extension: Show and Hide events show or hide the dock
 * content, caption changes retitle it, control changes swap the hosted control, and dock state
 * changes set the extension's Visible flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.Views
{
	class ViewPortManager : IEnumerable<NodeViewPort>
	{
		private readonly GUICore core;
		private readonly List<NodeViewPort> viewPorts = new List<NodeViewPort>();
		public ViewPortManager(GUICore core)
		{
			this.core = core;
		}

		public void InitDefaultViewPortPosition()
		{
		}

		/// <summary>
		/// The list is appended to unconditionally, so checking the same node twice adds a second
		/// wrapper for each of its extensions.
		/// </summary>
		public void CheckNode(INode node)
		{
			foreach (ViewPortExtension vp in node.GetExtensions(typeof(ViewPortExtension)))
			{
				NodeViewPort nvp = new NodeViewPort(this, vp);
				viewPorts.Add(nvp);

				nvp.Show(core.MainForm.DockPanel);
				nvp.Destroy += new EventHandler(vp_Destroy);
				Application.DoEvents();
			}
		}

		public DockPanel GetDockPanel()
		{
			return core.MainForm.DockPanel;
		}

		#region Event Handlers

		/// <summary>
		/// Only a NodeViewPort sender is removed; any other sender is ignored.
		/// </summary>
		void vp_Destroy(object sender, EventArgs e)
		{
			NodeViewPort viewPort = sender as NodeViewPort;
			if (viewPort != null)
				viewPorts.Remove(viewPort);
		}

		#endregion

		#region Properties & Indexer

	    public NodeViewPort this[int index]
	    {
			get { return this.viewPorts[index]; }
	    }

	    public int Count
	    {
			get { return this.viewPorts.Count; }
	    }

		#endregion

		#region IEnumerable<NodeViewPort> Members

		public IEnumerator<NodeViewPort> GetEnumerator()
		{
			return this.viewPorts.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.viewPorts.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Wraps a NodeAddOn which provides a view port.
	/// </summary>
	class NodeViewPort : AbstractView
	{
		#region variables

		private readonly string id;

		private readonly ViewPortManager vpMan;
		private readonly ViewPortExtension ext;
		private Control lastControl;

		#endregion

		#region Impl. AbstractView

		public override string ViewId
		{
			get { return this.id; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Fired when the visual object is destroyed or unloaded.
		/// </summary>
		public event EventHandler Destroy;

		#endregion

		#region Construction & Destruction

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="man">Parent viewport manager.</param>
		/// <param name="ext">View port extension this view is derived from.</param>
		public NodeViewPort(ViewPortManager man, ViewPortExtension ext)
			: base(ViewPosition.Bottom)
		{
			this.vpMan = man;
			this.ext = ext;
			// The id joins the node address and the extension id, so address "A" and extension id
			// "X" give "A.ViewPort[X]".
			this.id = ext.Node.GetAddress() + ".ViewPort[" + ext.Id + "]";
			this.HideOnClose = true;

			this.Text = ext.Caption;
			this.Icon = ext.Icon;

			// A control that already exists is attached at once; later replacements arrive through
			// ViewPortControlChanged.
			if (ext.ViewPortControl != null)
				this.ext_ViewPortControlChanged(null, null);

			ext.Show += new EventHandler(ext_Show);
			ext.Hide += new EventHandler(ext_Hide);
			ext.ViewPortControlChanged += new EventHandler(ext_ViewPortControlChanged);
			ext.CaptionChanged += new EventHandler(ext_CaptionChanged);
			ext.Detaching += new EventHandler(ext_Detaching);
		}

		protected override void OnViewPositionChanged()
		{
			base.OnViewPositionChanged();

			// Every dock state except Hidden counts as visible, so floating and auto-hide
			// positions set Visible to true.
			ext.Visible = this.DockState != DockState.Hidden;
		}

		void ext_Hide(object sender, EventArgs e)
		{
			try
			{
				this.Hide();
			}
        	catch (NullReferenceException)
        	{
        	}
		}

		void ext_Show(object sender, EventArgs e)
		{
			this.Show(vpMan.GetDockPanel());
		}

		/// <summary>
		/// Clears Visible and detaches the hosted control before raising Destroy, so the manager
		/// drops this wrapper only after it no longer holds the extension's control.
		/// </summary>
		void ext_Detaching(object sender, EventArgs e)
		{
			ext.Visible = false;

			if (lastControl != null)
			{
				this.Controls.Remove(lastControl);
				lastControl = null;
			}
			if (Destroy != null)
				Destroy(this, EventArgs.Empty);
		}

		void ext_CaptionChanged(object sender, EventArgs e)
		{
			ThreadHelper.SaveInvoke(this, new SimpleMethod(this.UpdateDockPanelTitleText));
		}

		private void UpdateDockPanelTitleText()
		{
			this.Text = this.ext.Caption;
			// TabText is set alongside Text so the dock tab shows the same caption as the window
			// title.
			this.TabText = this.Text;
		}

		void ext_ViewPortControlChanged(object sender, EventArgs e)
		{
			// The previous control is removed before the new one is added, so at most one
			// extension control is hosted at a time; layout is suspended during the swap and
			// resumed with a layout pass.
			this.SuspendLayout();

			// Cleanup
			if (lastControl != null)
				this.Controls.Remove(lastControl);

			lastControl = this.ext.ViewPortControl;

			// Initialise
			if (lastControl != null)
				this.Controls.Add(lastControl);

			this.ResumeLayout(true);
		}

		protected override void Dispose(bool disposing)
		{
			// Removing the hosted control before base.Dispose takes it out of Controls, so it is
			// not disposed along with this view's child controls and stays usable by its
			// extension.
			if (disposing && lastControl != null)
			{
				this.Controls.Remove(lastControl);
				lastControl = null;
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
