/*
 * Editor tool for arranging a process graph: dragging moves nodes or pins, a left click on a
 * connected input port selects it, and a right click then places a new pin for that port or opens
 * a context menu. MouseDown records the mouse and object start positions. MouseMove places the
 * dragged object at its start position plus the mouse offset. MouseUp ends pin drags, updates the
 * port selection, adds pins or shows menus.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp.Tools {
	/// <summary>Dieses Tool zum Editieren des Layouts des Prozessgraphen.</summary>
	public class ToolLayout: AbstractTool {
		
		#region Variablen
		/// <summary>
		/// Drag start state written by MouseDown and read by MouseMove; each tool instance keeps
		/// its own.
		/// </summary>
		private float lastMouseX;
		private float lastMouseY;
		private float lastPosX;
		private float lastPosY;
		#endregion
		
		#region Ereignisbehandlung
		
		/// <summary>Aktiviert das Tool auf einem Dokument.</summary>
		public override void Activate(IGraphDocument document) {
			base.Activate(document);
			// Pins are shown only while this tool is active; Deactivate hides them again.
			doc.IsPinVisible = true;
			doc.Editor.Painter.Paint(false);
		}

		/// <summary>Deaktiviert das Tool.</summary>
		public override void Deactivate() {
			doc.IsPinVisible = false;
			doc.SelectedPort = null;
			doc.Editor.Painter.Paint(false);
			base.Deactivate();
		}
		#endregion
		
		#region Attribute
		
		public override string Caption {
			get { return Resources.ToolLayout_Caption; }
		}
		
		public override string Description {
			get { return Resources.ToolLayout_Description; }
		}
		
		public override Image Icon {
			get { return Resources.img_ToolLayout_Icon; }
		}
		#endregion
		
		#region Sonstige öffentliche Methoden
		
		/// <summary>Erzeugt eine neue Instanz dieses Tools und gibt sie<br/>
		/// zurück. Die gegenwärtig aktive Instanz darf nicht zurückgegeben<br/>
		/// werden (also .this nicht).</summary>
		public override IEditorTool GetNewInstance() {
			return new ToolLayout();
		}
		#endregion
		
		
		#region Mausereignisse des Editors
		
		protected override void GraphDocument_MouseDown(object sender, EditorMouseEventArgs e) {
			lastMouseX = e.WorkspaceX;
			lastMouseY = e.WorkspaceY;
			INode gd = e.Node;
			// Any button selects the node under the cursor, or clears the node selection when
			// there is none.
			doc.SelectedNode = gd;
			if (e.Button == MouseButtons.Left && Control.ModifierKeys == 0) {
				if (gd != null) {
					NodeVisualization gdv = NodeVisualization.GetFrom(gd);
					lastPosX = gdv.PosX;
					lastPosY = gdv.PosY;
				} else {
					Pin pin = e.Pin;
					doc.SelectedPin = pin;
					// With neither a node nor a pin hit, lastPos keeps its old values, but nothing
					// is selected, so MouseMove moves nothing.
					if (pin != null) {
						lastPosX = pin.PosX;
						lastPosY = pin.PosY;
					}
				}
			} else if (e.Button == MouseButtons.Right && Control.ModifierKeys == 0) {
				// Selecting a pin on right press makes MouseUp show the pin menu instead of adding
				// a pin.
				doc.SelectedPin = e.Pin;
			}
		}
		
		protected override void GraphDocument_MouseMove(object sender, EditorMouseEventArgs e) {
			float x = e.WorkspaceX;
			float y = e.WorkspaceY;
			// The offset is measured from the press, not from the last move; e.g. a press at
			// (100,100) on a node at (50,20), then a move to (110,95), gives dx=10, dy=-5 and
			// moves the node to (60,15).
			float dx = x-lastMouseX;
			float dy = y-lastMouseY;
			if (e.Button == MouseButtons.Left && Control.ModifierKeys == 0) {
				if (doc.SelectedNode != null) {
					NodeVisualization gdv = NodeVisualization.GetFrom(doc.SelectedNode);
					if (gdv.IsMoveable) {
						float newX = lastPosX + dx;
						float newY = lastPosY + dy;
						// The visualization may reject the position; the node then stays where it
						// was for this event.
						if (gdv.CheckForNewPosition(newX, newY)) {
							gdv.PosX = newX;
							gdv.PosY = newY;
							doc.Editor.ResizeView();
							doc.Editor.Painter.Paint(true);
						}
					}
				} else if (doc.SelectedPin != null) {
					Pin pin = doc.SelectedPin;
					// Offsets that round to zero, e.g. 0.4, leave the pin in place.
					if (Math.Round(dx) != 0.0f || Math.Round(dy) != 0.0f) {
						pin.PosX = lastPosX + dx;
						pin.PosY = lastPosY + dy;
						doc.Editor.ResizeView();
						doc.Editor.Painter.Paint(true);
					}
				}
			}
		}
		
		protected override void GraphDocument_MouseUp(object sender, EditorMouseEventArgs e) {
			float x = e.WorkspaceX;
			float y = e.WorkspaceY;
			if (e.Button == MouseButtons.Left && Control.ModifierKeys == 0) {
				// Releasing after a pin drag only drops the pin selection.
				if (doc.SelectedPin != null) {
					doc.SelectedPin = null;
					doc.Editor.Painter.Paint(true);
					return;
				}
				IPort selPort = e.Port;
				// Only connected input ports become selected, and that selection is what allows a
				// pin to be added on right click.
				if (selPort != null && selPort is InPort && ((InPort) selPort).IsConnected()) {
					doc.SelectedPort = selPort;
				} else {
					doc.SelectedPort = null;
				}
				doc.Editor.Painter.Paint(true);
			} else if (e.Button == MouseButtons.Right && Control.ModifierKeys == 0) {
				// A pin is created at the release point only while an input port is selected and
				// no pin was hit on the press.
				if (doc.SelectedPort != null
				    && doc.SelectedPort is InPort
				    && doc.SelectedPin == null) {
					PortVisualization pv = PortVisualization.GetFrom(doc.SelectedPort);
					new Pin(pv, x, y);
					doc.Editor.Painter.Paint(true);
					return;
				}
				if (e.Node != null) {
					// Node takes priority over port, and port over pin; Cursor.Position gives
					// screen coordinates for the menu.
					ContextMenuFactory.GenerateNodeMenu(doc, e.Node).Show(Cursor.Position);
				} else if (e.Port != null) {
					ContextMenuFactory.GeneratePortMenu(doc, e.Port).Show(Cursor.Position);
				} else if (e.Pin != null) {
					ContextMenuFactory.GeneratePinMenu(doc, e.Pin).Show(Cursor.Position);
				}
				return;
			}
		}
		
		protected override void GraphDocument_MouseDoubleClick(object sender, EditorMouseEventArgs e) {
			if (e.Button == MouseButtons.Left && Control.ModifierKeys == 0) {
				INode node = e.Node;
				if (node != null) {
					node.OnDefaultCommand();
				}
			}
		}
		#endregion
	}
}
