/*
 * Drives the graph editor the way a user would: graphs of library nodes are shown on real forms,
 * mouse, key and drag-and-drop events are raised through reflection on the view control, and the
 * outcome is read back from pixels, node and port visualizations, and connections. Open joins a
 * graph, its visualization and an Editor on a shown form; StartEditor starts the full main window
 * on a GUICore instead. Drag converts workspace points to pixels, so gestures stay correct at any
 * zoom. Pixel checks count exact colors, so each test chooses PaintSettings colors that nothing
 * else draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using SoltaNor.WinApp;
using SoltaNor.WinApp.Tools;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>Graphs of library nodes (bin/nodelibs) drawn and worked in an editor on a shown form.</summary>
	public class VisualTests : IDisposable {
		const string Division = "SoltaNor.Lib.Mathematics.Operators.NDivision";
		readonly Runtime runtime;

		public VisualTests() {
			BinFolder.Init();
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			// Every available node library is registered up front, so the tests can load types
			// such as Division by their full name.
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
		}

		public void Dispose() {
			runtime.Dispose();
		}

		INode Node(string type) {
			INode n = runtime.NodeFactory.LoadNode(type);
			// Unlike the loader in the video tests, this one does not add the node to any graph;
			// Open does that.
			n.OnInitPortDefaults();
			return n;
		}

		/// <summary>A graph with its visualization in an editor on a shown form, as the editor's Document joins them.</summary>
		GraphDocument Open(Form form, PaintSettings ps, params INode[] nodes) {
			IGraph graph = new Graph();
			runtime.Children.Add(graph);
			// The visualization is attached before any node is added; the tests then rely on
			// NodeVisualization.GetFrom finding one on each node.
			graph.AttachExtension(new GraphVisualization(ps));
			foreach (INode n in nodes) graph.Children.Add(n);
			var doc = new GraphDocument(graph);
			doc.Editor = new Editor(new EditorControl { Dock = DockStyle.Fill }, ps);
			form.ClientSize = new Size(500, 400);
			form.Controls.Add(doc.Editor.Control);
			// The form must be shown, because the view's size and drawing depend on a real window.
			form.Show();
			return doc;
		}

		static int Count(Bitmap bmp, Color c) {
			int n = 0;
			for (int x = 0; x < bmp.Width; x++)
				for (int y = 0; y < bmp.Height; y++)
					if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb()) n++;
			return n;
		}

		static Bitmap Shot(IEditor editor) {
			Control view = editor.Control.ViewControl;
			var bmp = new Bitmap(view.Width, view.Height);
			view.DrawToBitmap(bmp, new Rectangle(Point.Empty, view.Size));
			return bmp;
		}

		[Fact]
		public void GraphIsDrawnWithNodesPortsAndConnections() {
			var ps = new PaintSettings { NodeBackground = Color.Red, InputPort = Color.Lime, OutputPort = Color.Blue, Connection = Color.Magenta };
			INode a = Node(Division), b = Node(Division);
			using (var form = new Form()) {
				var doc = Open(form, ps, a, b);
				NodeVisualization.GetFrom(a).SetPosition(20, 20);
				NodeVisualization.GetFrom(b).SetPosition(250, 200);
				Bitmap before = Shot(doc.Editor);
				Assert.True(Count(before, Color.Red) > 200);
				Assert.True(Count(before, Color.Lime) > 4 && Count(before, Color.Blue) > 4);
				// With no connection there must be no magenta pixels, so any magenta after
				// TryConnect is the new connection's line.
				Assert.Equal(0, Count(before, Color.Magenta));

				Assert.True(((OutPort)a["result"]).TryConnect(b["a"]));
				Bitmap after = Shot(doc.Editor);
				Assert.True(Count(after, Color.Magenta) > 100);
			}
		}

		/// <summary>Raises a protected On* event method of a control, as a user action would.</summary>
		static void Raise(Control c, string method, object args) {
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new[] { args });
		}

		[Fact]
		public void ZoomButtonScalesTheDrawingAndTheScrollRange() {
			var ps = new PaintSettings { NodeBackground = Color.Red };
			INode a = Node(Division);
			using (var form = new Form()) {
				var doc = Open(form, ps, a);
				NodeVisualization.GetFrom(a).SetPosition(200, 10);
				int red = Count(Shot(doc.Editor), Color.Red);
				// At zoom 1 the node at x 200 fits the view, so there is nothing to scroll
				// horizontally.
				Assert.Equal(0, doc.Editor.Control.MaxOffsetX);

				ToolStrip bar = doc.Editor.Control.Controls.OfType<ToolStrip>().Single();
				bar.Items.Cast<ToolStripItem>().Single(i => i.Text == "200 %").PerformClick();
				Assert.Equal(2f, doc.Editor.Control.Zoom);
				// Doubling the zoom doubles both sides of the node, so its area, and with it the
				// red count, grows about four times; the range from 3x to 5x allows for edges.
				Assert.InRange(Count(Shot(doc.Editor), Color.Red), red * 3, red * 5);
				Assert.True(doc.Editor.Control.MaxOffsetX > 0);
				// At zoom 2 with no scroll offset, a pixel maps to half its value in workspace
				// units: 350 → 175 and 220 → 110.
				Assert.Equal(new PointF(175, 110), new PointF(doc.Editor.PixelToWorkspaceX(350), doc.Editor.PixelToWorkspaceY(220)));
			}
		}

		[Fact]
		public void DroppedNodeTypeBecomesANodeWhereItWasDropped() {
			using (var form = new Form()) {
				var doc = Open(form, new PaintSettings());
				Control view = doc.Editor.Control.ViewControl;
				// The drag data is the string that StartDragAndDrop produces for a factory of the
				// Division type, carried as plain string format.
				var data = new DataObject(DataFormats.StringFormat, DragAndDropHelper.StartDragAndDrop(new DefaultNodeFactory(runtime.NodeFactory.LoadNode(Division).GetType(), runtime.NodeFactory)));
				Point at = view.PointToScreen(new Point(120, 80));
				// DragEventArgs carries screen coordinates, so the view has to convert them back
				// to its own (120, 80), and the node must land at that point.
				var e = new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.None);
				Raise(view, "OnDragEnter", e);
				Assert.Equal(DragDropEffects.Move, e.Effect);
				Raise(view, "OnDragDrop", e);

				INode n = doc.Graph.Children.Single();
				Assert.Equal(Division, n.GetType().FullName);
				Assert.Equal(new PointF(120, 80), new PointF(NodeVisualization.GetFrom(n).PosX, NodeVisualization.GetFrom(n).PosY));
			}
		}

		[Fact]
		public void KeyOnTheViewReachesExtPreviewKeyDownAndMaySuppressIt() {
			using (var form = new Form()) {
				var doc = Open(form, new PaintSettings());
				Keys seen = Keys.None;
				// The handler records the key and suppresses it, so the view must report the
				// message as handled.
				doc.Editor.Control.ExtPreviewKeyDown += (s, e) => { seen = e.KeyData; e.SuppressKeyPress = true; };
				Control view = doc.Editor.Control.ViewControl;
				var msg = System.Windows.Forms.Message.Create(view.Handle, 0x100, (System.IntPtr)(int)Keys.Left, System.IntPtr.Zero);
				// ProcessKeyMessage is protected, so it is invoked by reflection; its return value
				// tells whether the key was consumed.
				object handled = typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { msg });
				Assert.Equal(Keys.Left, seen);
				Assert.Equal(true, handled);
			}
		}

		/// <summary>A press at one workspace point, a drag to another and the release there, with the given button.</summary>
		static void Drag(IEditor ed, MouseButtons button, PointF from, PointF to) {
			Control view = ed.Control.ViewControl;
			Point a = new Point(ed.WorkspaceToPixelX(from.X), ed.WorkspaceToPixelY(from.Y));
			Point b = new Point(ed.WorkspaceToPixelX(to.X), ed.WorkspaceToPixelY(to.Y));
			Raise(view, "OnMouseDown", new MouseEventArgs(button, 1, a.X, a.Y, 0));
			// A midpoint move comes before the final move, so the tool sees a real drag path and
			// not a jump.
			Raise(view, "OnMouseMove", new MouseEventArgs(button, 0, (a.X + b.X) / 2, (a.Y + b.Y) / 2, 0));
			Raise(view, "OnMouseMove", new MouseEventArgs(button, 0, b.X, b.Y, 0));
			Raise(view, "OnMouseUp", new MouseEventArgs(button, 1, b.X, b.Y, 0));
		}

		static PointF At(IPort p) {
			PortVisualization pv = PortVisualization.GetFrom(p);
			return new PointF(pv.PosX, pv.PosY);
		}

		[Fact]
		public void SelectToolSelectsAndMovesANode() {
			INode a = Node(Division);
			using (var form = new Form()) {
				var doc = Open(form, new PaintSettings(), a);
				doc.Editor.RegisterTools(new ToolDefault(), new ToolLayout());
				NodeVisualization nv = NodeVisualization.GetFrom(a);
				nv.SetPosition(48, 40);
				// The press at (60, 50) lands inside the node at (48, 40); moving by (64, 80) to
				// (124, 130) shifts the node to (112, 120).
				Drag(doc.Editor, MouseButtons.Left, new PointF(60, 50), new PointF(124, 130));
				Assert.Same(a, doc.SelectedNode);
				Assert.Equal(new PointF(112, 120), new PointF(nv.PosX, nv.PosY));
			}
		}

		[Fact]
		public void DragFromOutPortToInPortConnects() {
			INode a = Node(Division), b = Node(Division);
			using (var form = new Form()) {
				var doc = Open(form, new PaintSettings(), a, b);
				doc.Editor.RegisterTools(new ToolDefault(), new ToolLayout());
				NodeVisualization.GetFrom(a).SetPosition(20, 20);
				NodeVisualization.GetFrom(b).SetPosition(200, 150);
				Drag(doc.Editor, MouseButtons.Left, At(a["result"]), At(b["a"]));
				Assert.Same(a["result"], ((InPort)b["a"]).ConnectedOutPort);
				// Once the mouse is released on the in-port, the connecting state must have ended.
				Assert.False(doc.IsConnectingInProgress);
			}
		}

		[Fact]
		public void LayoutToolAddsAPinToTheSelectedConnection() {
			INode a = Node(Division), b = Node(Division);
			using (var form = new Form()) {
				var doc = Open(form, new PaintSettings(), a, b);
				doc.Editor.RegisterTools(new ToolDefault(), new ToolLayout());
				NodeVisualization.GetFrom(a).SetPosition(20, 20);
				NodeVisualization.GetFrom(b).SetPosition(200, 150);
				((OutPort)a["result"]).TryConnect(b["a"]);

				ToolStrip bar = doc.Editor.Control.Controls.OfType<ToolStrip>().Single();
				// The layout tool's button is found by its Tag and not by its text.
				bar.Items.Cast<ToolStripItem>().Single(i => i.Tag is ToolLayout).PerformClick();
				Assert.IsType<ToolLayout>(doc.Editor.CurrentTool);
				Assert.True(doc.IsPinVisible);

				// A zero-length drag, which amounts to a click, on the in-port selects it, and
				// with it its connection.
				Drag(doc.Editor, MouseButtons.Left, At(b["a"]), At(b["a"]));
				Assert.Same(b["a"], doc.SelectedPort);
				// A right click on empty space with a connection selected adds a pin exactly at
				// that point.
				Drag(doc.Editor, MouseButtons.Right, new PointF(100, 200), new PointF(100, 200));
				Pin pin = PortVisualization.GetFrom(b["a"]).Pins.Single();
				Assert.Equal(new PointF(100, 200), new PointF(pin.PosX, pin.PosY));
				// The pin's menu (right click), then a drag on empty space leaves the pin.
				Drag(doc.Editor, MouseButtons.Right, new PointF(100, 200), new PointF(100, 200));
				Drag(doc.Editor, MouseButtons.Left, new PointF(300, 60), new PointF(330, 90));
				Assert.Equal(new PointF(100, 200), new PointF(pin.PosX, pin.PosY));

				// Stored and opened again as the editor opens a file, the connection keeps its pin.
				string file = Path.Combine(Path.GetTempPath(), "sn-pin-" + Guid.NewGuid().ToString("N") + ".xml");
				new XmlGraphStorage(runtime, file).Store(doc.Graph);
				// Restore is given a GraphVisualization, so the port visualizations, and with them
				// the pins, are rebuilt from the file.
				IGraph back = new XmlGraphStorage(runtime, file).Restore(new GraphVisualization(new PaintSettings()));
				File.Delete(file);
				// The restored node is found by the original node's name.
				pin = PortVisualization.GetFrom(back[b.Name]["a"]).Pins.Single();
				Assert.Equal(new PointF(100, 200), new PointF(pin.PosX, pin.PosY));
			}
		}

		/// <summary>The editor's main window on its GUICore, shown as the program starts it: a new graph is open.</summary>
		GUICore StartEditor(out Form main) {
			// The core gets a fresh XmlPropertyStorage and an empty dictionary.
			var core = new GUICore(runtime, new XmlPropertyStorage(), new Dictionary<string, object>());
			main = new MainForm(core);
			main.Show();
			return core;
		}

		[Fact]
		public void ClickedNodeShowsItsControlPanel() {
			Form main;
			using (GUICore core = StartEditor(out main))
			using (main) {
				Document doc = core.CurrentDoc;
				INode note = Node("SoltaNor.Lib.Basic.NNote");
				doc.Graph.Children.Add(note);
				NodeVisualization nv = NodeVisualization.GetFrom(note);
				nv.SetPosition(40, 40);
				// The click lands 8 units inside the node's corner, so it hits the node body and
				// selects the node.
				Drag(doc.Editor, MouseButtons.Left, new PointF(nv.PosX + 8, nv.PosY + 8), new PointF(nv.PosX + 8, nv.PosY + 8));
				Assert.Same(note, doc.SelectedNode);
				var panel = (NodeControlPanelExtension)note.GetExtension(NodeControlPanelExtension.EXT_ID);
				Assert.Same(core.GetView("View.NodeControlPanel"), panel.Control.Parent);

				// A click on empty space clears the selection, and the panel is then taken out of
				// its view.
				Drag(doc.Editor, MouseButtons.Left, new PointF(300, 300), new PointF(300, 300));
				Assert.Null(panel.Control.Parent);
			}
		}

		[Fact]
		public void NodeWithAViewPortOpensItsWindow() {
			Form main;
			// Multithreading is turned off so that the effect of Activate can be checked right
			// after the call.
			runtime.ThreadManager.UseMultiThreading = false;
			using (GUICore core = StartEditor(out main))
			using (main) {
				INode log = Node("SoltaNor.Lib.Basic.NLog");
				core.CurrentDoc.Graph.Children.Add(log);
				var ext = (ViewPortExtension)log.GetExtensions(typeof(ViewPortExtension)).Single();
				// Adding the node must have opened exactly one view-port window.
				Control window = core.ViewPortManager.Single();
				Assert.Same(window, ext.ViewPortControl.Parent);
				Assert.True(ext.Visible && window.Visible);

				((InPort)log["in"]).UpdateToken(new Token("hello"));
				log.Activate();
				// The string must appear in the log inside quotes.
				Assert.Contains("\"hello\"", ext.ViewPortControl.Text);
			}
		}
	}
}
