/*
 * Connects the WinForms editor control to the current graph document. The constructor wires
 * control events (mouse, drag and drop, zoom, resize, tool buttons, paint) to private handlers.
 * Mouse handlers wrap the raw event in EditorMouseEventArgs, which adds workspace coordinates and
 * a hit test, and forward it only while a document is set. On mouse move, node and port enter and
 * leave events are raised from the remembered cursor state. Pixel and workspace coordinates
 * convert through the control's offset and zoom. ResizeView derives the scroll limits from the
 * extent of nodes and pins. Dropping marked text creates a node at the drop point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SoltaNor.Core;

namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Bietet ein Steuerelement für die Bleatt - Zeichenfläche an.
	/// </summary>
	public class Editor : IEditor
	{
		#region Attribute
		private readonly EditorControl control;
		/// <summary>
		/// Null until GraphDocument is set. Every forwarding handler checks it, so input that
		/// arrives without a document is dropped.
		/// </summary>
		private IGraphDocument doc;
		private readonly IPainter painter;

		/// <summary>
		/// Das aktuell im Editor aktive Werkzeug.
		/// </summary>
		private IEditorTool currentTool;

		/// <summary>
		/// Der Knoten, über dem sich die Maus gerade befindet.
		/// </summary>
		private INode nodeUnderCursor;

		/// <summary>
		/// Der Port, über dem sich die Maus gerade befindet.
		/// </summary>
		private IPort portUnderCursor;
		#endregion

		#region "Konstruktoren"
		/// <summary>
		/// Initialisiert ein neuen Editor.
		/// </summary>
		/// <param name="control">Zugehöriges Editor-Steuerlement.</param>
		/// <param name="ps">Zeicheneinstellungen.</param>
		public Editor(EditorControl control, PaintSettings ps)
		{
			this.control = control;
			painter = new Painter();
			// The theme is built from the same settings object whose Changed event is subscribed
			// next, so any settings change triggers a repaint.
			painter.Theme = new RoundedTheme(ps);					//Zeicheneinstellungen besorgen
			ps.Changed += new EventHandler(PaintSettings_Changed);
			control.ToolButtonClick += new EventHandler<ToolButtonEventArgs>(NotifyToolButtonClick);
			control.ZoomChanged += new EventHandler(NotifyZoomChanged);
			control.ViewSizeChanged += new EventHandler(NotifyViewSizeChanged);
			// Painting goes straight to the painter, bypassing the Editor.
			control.ViewPaint += new PaintEventHandler(painter.OnPaint);
			control.ViewDragEnter += new DragEventHandler(NotifyViewPanelDragEnter);
			control.ViewDragDrop += new DragEventHandler(NotifyViewPanelDragDrop);
			control.ViewMouseClick += new MouseEventHandler(NotifyViewMouseClick);
			control.ViewMouseDoubleClick += new MouseEventHandler(NotifyViewMouseDoubleClick);
			control.ViewMouseDown += new MouseEventHandler(NotifyViewMouseDown);
			control.ViewMouseHover += new EventHandler(NotifyViewMouseHover);
			control.ViewMouseMove += new MouseEventHandler(NotifyViewMouseMove);
			control.ViewMouseUp += new MouseEventHandler(NotifyViewMouseUp);
		}

		#region System-Events
		private void PaintSettings_Changed(object sender, EventArgs e)
		{
			// Repaints with false. The zoom handler passes true instead.
			painter.Paint(false);
		}

		private void NotifyViewMouseUp(object sender, MouseEventArgs e)
		{
			if (doc != null) doc.OnMouseUp(new EditorMouseEventArgs(e, this));
		}

		private void NotifyViewMouseMove(object sender, MouseEventArgs e)
		{
			if (doc != null)
			{
				// The constructor of these args runs the hit test once, and its result serves
				// every comparison below as well as the forwarded move.
				EditorMouseEventArgs eMouse = new EditorMouseEventArgs(e, this);
				// Leave events come before enter events, and both come before the plain move. For
				// example, moving from node A to node B raises leave(A), then enter(B), then move.
				// Moving from A to empty space raises leave(A) only, and nodeUnderCursor becomes
				// null.
				if (eMouse.Node != nodeUnderCursor && nodeUnderCursor != null)
					doc.OnMouseNodeLeave(new EditorNodeEventArgs(nodeUnderCursor));
				// The port is tracked separately from the node. Moving between two ports of the
				// same node raises only port leave and port enter.
				if (eMouse.Port != portUnderCursor && portUnderCursor != null)
					doc.OnMousePortLeave(new EditorPortEventArgs(portUnderCursor));
				if (eMouse.Node != nodeUnderCursor)
				{
					nodeUnderCursor = eMouse.Node;
					if (nodeUnderCursor != null)
						doc.OnMouseNodeEnter(new EditorNodeEventArgs(nodeUnderCursor));
				}
				if (eMouse.Port != portUnderCursor)
				{
					portUnderCursor = eMouse.Port;
					if (portUnderCursor != null)
						doc.OnMousePortEnter(new EditorPortEventArgs(portUnderCursor));
				}
				// Forwarded last, with args whose Node and Port already match the updated cursor
				// fields.
				doc.OnMouseMove(eMouse);
			}
		}

		private void NotifyViewMouseHover(object sender, EventArgs e)
		{
			if (doc != null) doc.OnMouseHover();
		}

		private void NotifyViewMouseDown(object sender, MouseEventArgs e)
		{
			if (doc != null) doc.OnMouseDown(new EditorMouseEventArgs(e, this));
		}

		private void NotifyViewMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (doc != null) doc.OnMouseDoubleClick(new EditorMouseEventArgs(e, this));
		}

		private void NotifyViewMouseClick(object sender, MouseEventArgs e)
		{
			if (doc != null) doc.OnMouseClick(new EditorMouseEventArgs(e, this));
		}
		#endregion
		#endregion

		#region EventHandler
		public IGraphDocument GraphDocument
		{
			get { return doc; }

			// Only the painter is updated here. A tool that is already active stays bound to the
			// document passed to its Activate.
			internal set
			{
				doc = value;
				if (doc != null)
				{
					painter.GraphVisualization = doc.GetGraphVis();
				}
				else
				{
					painter.GraphVisualization = null;
				}
			}
		}

		/// <summary>
		/// Zugehöriges Editor-Steuerelement
		/// </summary>
		public EditorControl Control
		{
			get { return control; }
		}

		public IPainter Painter
		{
			get { return painter; }
		}

		public IEditorTool CurrentTool
		{
			get { return currentTool; }
			set
			{
				// Assigning the instance that is already active does nothing, so a tool is never
				// deactivated and reactivated onto itself.
				if (currentTool != value)
				{
					// The old tool unsubscribes before the new one subscribes, so no document
					// event reaches two tools at once.
					if (currentTool != null) currentTool.Deactivate();
					currentTool = value;
					control.SelectUserToolButton(currentTool);
					// Activate is given the current doc and subscribes to it right away, so a
					// document must be set before a non-null tool is assigned.
					if (currentTool != null) currentTool.Activate(doc);
				}
			}
		}

		/// <summary>
		/// The passed tools act as prototypes for the buttons. The active tool is always a
		/// GetNewInstance copy, the same as on a button click. An empty array makes tools[0] throw
		/// IndexOutOfRangeException.
		/// </summary>
		public void RegisterTools(params IEditorTool[] tools)
		{
			control.RegisterUserToolButtons(tools);
			CurrentTool = tools[0].GetNewInstance();
		}
		#endregion

		#region Zeichnen
		public INode GetNodeByMouse(int x, int y, bool border)
		{
			// Hit testing runs in workspace coordinates and needs a document to be set.
			return doc.GetNodeByMouse(PixelToWorkspaceX(x),
															PixelToWorkspaceY(y), border);
		}

		public float PixelToWorkspaceX(int x)
		{
			// Adds the scroll offset, then divides by the zoom. For example, x=100, OffsetX=50 and
			// Zoom=2 give (100+50)/2 = 75.
			return (x + control.OffsetX) / control.Zoom;
		}

		public float PixelToWorkspaceY(int y)
		{
			return (y + control.OffsetY) / control.Zoom;
		}

		public RectangleF PixelToWorkspace(Rectangle r)
		{
			// Position uses the same formula as the single-axis methods. Width and height are only
			// divided by the zoom, since scrolling does not change size.
			RectangleF fR = new RectangleF((r.X + control.OffsetX) / control.Zoom,
				(r.Y + control.OffsetY) / control.Zoom,
				r.Width / control.Zoom, r.Height / control.Zoom);
			return fR;
		}

		public int WorkspaceToPixelX(float x)
		{
			// The inverse mapping, rounded up. 75*2-50 = 100 returns to the example pixel, while
			// 75.3*2-50 = 100.6 becomes 101.
			return (int)Math.Ceiling(x * control.Zoom - control.OffsetX);
		}

		public int WorkspaceToPixelY(float y)
		{
			return (int)Math.Ceiling(y * control.Zoom - control.OffsetY);
		}

		public Rectangle WorkspaceToPixel(RectangleF r)
		{
			// Width and height are rounded up on their own, independent of the rounded position.
			return new Rectangle((int)Math.Ceiling(r.X * control.Zoom - control.OffsetX),
							(int)Math.Ceiling(r.Y * control.Zoom - control.OffsetY),
							(int)Math.Ceiling(r.Width * control.Zoom), (int)Math.Ceiling(r.Height * control.Zoom));
		}
		#endregion

		#region Erweitere Steuerelementfunktionen
		/// <summary>
		/// Passt die maximalen Verschiebungen der Ansicht an die Ausdehnung der Knoten und Pins des Graphen an
		/// </summary>
		public void ResizeView()
		{
			if (doc != null) //muss drinne bleiben, siehe NotifyViewSizeChanged-Event
			{
				float maxX = 0.0f;
				float maxY = 0.0f;
				NodeVisualization nVis;
				RectangleF nR;
				float val;
				// The extent is the largest right or bottom edge of any node (position plus
				// rectangle size) and the largest position of any pin on its input ports. Nodes
				// without a visualization are skipped along with their pins.
				foreach (INode n in doc.Graph.Children)
				{
					nVis = NodeVisualization.GetFrom(n);
					if (nVis != null)
					{
						nR = nVis.Rectangle;
						val = nVis.PosX + nR.Width;
						if (val > maxX) maxX = val;
						val = nVis.PosY + nR.Height;
						if (val > maxY) maxY = val;

						foreach (InPort iPort in n.GetChildrenByType<InPort>())
						{
							// The result is used without a null check, so every input port of a
							// visualized node needs a PortVisualization.
							PortVisualization iPortVis = PortVisualization.GetFrom(iPort);
							foreach (Pin iPin in iPortVis.Pins)
							{
								if (iPin.PosX > maxX) maxX = iPin.PosX;
								if (iPin.PosY > maxY) maxY = iPin.PosY;
							}
						}
					}
				}

				//horizontal: entlang der X-Achse
				int maxHOffset = (int)((maxX + 16) * control.Zoom) - control.ViewControl.Width;
				//vertikal: entlang der Y-Achse
				int maxVOffset = (int)((maxY + 16) * control.Zoom) - control.ViewControl.Height;

				// The 16-unit margin is added in workspace units before zooming. For example,
				// maxX=500, Zoom=1.5 and a view width of 600 give 516*1.5-600 = 174. A graph that
				// fits yields a negative value, which becomes 0.
				control.MaxOffsetX = maxHOffset > 0 ? maxHOffset : 0; //schneller als Min / Max
				control.MaxOffsetY = maxVOffset > 0 ? maxVOffset : 0;
			}
			else
			{
				// With no document the view cannot scroll at all.
				control.MaxOffsetX = 0;
				control.MaxOffsetY = 0;
			}
		}
		#endregion

		#region EventHandling
		private void NotifyToolButtonClick(object sender, ToolButtonEventArgs e)
		{
			// A fresh instance is created on every click, so no state from an earlier activation
			// is carried over.
			CurrentTool = e.Tool.GetNewInstance();
		}

		private void NotifyZoomChanged(object sender, EventArgs e)
		{
			// The limits are recomputed before repainting, because the zoom scales the graph's
			// pixel extent.
			ResizeView();										//passt den Editor an
			painter.Paint(true);						//Animationen sind nicht geeignet, wenn gerade gezoomt wird
		}

		private void NotifyViewSizeChanged(object sender, EventArgs e)
		{
			ResizeView();
		}

		/// <summary>
		/// Wird ausgeführt, wenn Daten über die Editorfläche gezogen werden.
		/// Nur Text, der einen neuen Knoten beschreibt, wird angenommen, sonst wird das Ablegen verweigert.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NotifyViewPanelDragEnter(object sender, DragEventArgs e)
		{
			// Only string data is examined. Acceptance depends on a fixed prefix, and only the
			// Move effect lets the drop go through.
			if (e.Data.GetDataPresent(DataFormats.StringFormat))
			{
				string data = (string)e.Data.GetData(DataFormats.StringFormat);
				// Writes the dragged text to the console on every drag enter.
				Console.WriteLine(data);
				if (data.StartsWith("SoltaNors_NewNode"))
					e.Effect = DragDropEffects.Move;
				else
					e.Effect = DragDropEffects.None;
			}
			else
				e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Schließt das Ablegen auf der Editorfläche ab und lässt den beschriebenen Knoten erzeugen.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NotifyViewPanelDragDrop(object sender, DragEventArgs e)
		{
			if (doc == null) return;
			try
			{
				// The original DragEventArgs travel along as state and come back as dropInfo,
				// where their screen coordinates place the node. Exceptions thrown out of this
				// call are traced instead of being passed to the WinForms drag loop.
				DragAndDropHelper.EndDragAndDrop(e.Data, DragAndDrop_NodeCreated, e);
			}
			catch (Exception ex)
			{
				CoreTrace.Error(0, "Beim Abschließen der Drag&Drop-Aktion ist ein Fehler aufgetreten.", ex);
			}
		}

		private void DragAndDrop_NodeCreated(INode n, object dropInfo)
		{
			if (n == null)
			{
				CoreTrace.Error(0, "Die Erzeugung des Knotens ist fehlgeschlagen. Die Knote-Factory hat 'null' zurückgegeben.");
			}
			else
			{
				// This cast holds because NotifyViewPanelDragDrop passes its own drag arguments as
				// the state.
				DragEventArgs e = (DragEventArgs)dropInfo;
				// Automatic repainting is suspended while the node is initialized, added and
				// positioned. It is then restored before one explicit repaint.
				doc.AutoRepaint = false;
				n.OnInitPortDefaults();
				doc.Graph.Children.Add(n);
				NodeVisualization nV = NodeVisualization.GetFrom(n);
				// e.X and e.Y are screen coordinates. They become view client pixels first, then
				// workspace units. With zoom 2 and zero offsets, client point (40, 60) places the
				// node at (20, 30).
				Point pt = control.ViewControl.PointToClient(new Point(e.X, e.Y));
				nV.SetPosition(PixelToWorkspaceX(pt.X), PixelToWorkspaceY(pt.Y));
				doc.AutoRepaint = true;
				doc.Editor.Painter.Paint(true);
				// Activation happens after the repaint, and only for nodes that require it.
				if (n.IsActivationRequired) n.Activate();
			}
		}
		#endregion
	}
}
