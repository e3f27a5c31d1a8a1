/*
 * Carries event data between the Editor and its tools. The node and port args each wrap one
 * object. EditorMouseEventArgs copies the WinForms mouse data and adds the workspace location,
 * plus the node, port and pin under it, all computed once in the constructor. EditorDragEventArgs
 * converts the drag's screen point into a workspace location without a hit test.
 */
using System;
using System.Windows.Forms;
using SoltaNor.Core;
using System.Drawing;

namespace SoltaNor.Ext.Visual
{
	#region Editor-MouseEventArgs
	public class EditorNodeEventArgs : EventArgs
	{
		private readonly INode node;

		public EditorNodeEventArgs(INode node)
		{
			this.node = node;
		}

		public INode Node
		{
			get { return this.node; }
		}
	}

	public class EditorPortEventArgs : EventArgs
	{
		private readonly IPort port;

		public EditorPortEventArgs(IPort port)
		{
			this.port = port;
		}

		public IPort Port
		{
			get { return this.port; }
		}
	}

	public class EditorMouseEventArgs : MouseEventArgs
	{
		private readonly PointF location;
		private readonly INode node;
		private readonly IPort port;
		private readonly Pin pin;

		public EditorMouseEventArgs(MouseEventArgs e, IEditor editor) :
			base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			// Mouse coordinates are already client pixels, so they convert straight to workspace
			// units.
			this.location = new PointF(editor.PixelToWorkspaceX(e.X), editor.PixelToWorkspaceY(e.Y));
			// The editor must have a document. The readonly fields are filled through out
			// parameters, and each may be null when nothing lies at that point.
			editor.GraphDocument.HitTest(location.X, location.Y, out node, out port, out pin);
		}

		public PointF WorkspaceLocation
		{
			get { return this.location; }
		}

		public float WorkspaceX
		{
			get { return this.location.X; }
		}

		public float WorkspaceY
		{
			get { return this.location.Y; }
		}

		public INode Node
		{
			get { return this.node; }
		}

		public IPort Port
		{
			get { return this.port; }
		}

		public Pin Pin
		{
			get { return pin; }
		}
	}
	#endregion

	#region Editor-DragEventArgs
	public class EditorDragEventArgs : DragEventArgs
	{
		private readonly PointF location;

		public EditorDragEventArgs(DragEventArgs e, IEditor editor) :
			base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
		{
			// Drag coordinates are screen-based, so they are mapped into the view's client area
			// before the workspace conversion.
			Point client = editor.Control.ViewControl.PointToClient(new Point(e.X, e.Y));
			this.location = new PointF(editor.PixelToWorkspaceX(client.X), editor.PixelToWorkspaceY(client.Y));
		}

		public PointF WorkspaceLocation
		{
			get { return this.location; }
		}

		public float WorkspaceX
		{
			get { return this.location.X; }
		}

		public float WorkspaceY
		{
			get { return this.location.Y; }
		}

	}
	#endregion
}
