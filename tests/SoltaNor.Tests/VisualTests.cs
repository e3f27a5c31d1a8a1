using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Xunit;

namespace SoltaNor.Tests {
	public class VisualTests {
		class PortNode : Node {
			public readonly InPort In;
			public readonly OutPort Out;
			public PortNode() { In = new InPort(this, "in"); Out = new OutPort(this, "out", typeof(object)); }
			public override void Work() { }
		}

		/// <summary>A graph with its visualization in an editor on a shown form, as the editor's Document joins them.</summary>
		static GraphDocument Open(Form form, PaintSettings ps, params INode[] nodes) {
			IGraph graph = new Graph();
			graph.AttachExtension(new GraphVisualization(ps));
			foreach (INode n in nodes) graph.Children.Add(n);
			var doc = new GraphDocument(graph);
			doc.Editor = new Editor(new EditorControl { Dock = DockStyle.Fill }, ps);
			form.ClientSize = new Size(500, 400);
			form.Controls.Add(doc.Editor.Control);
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
			var a = new PortNode();
			var b = new PortNode();
			using (var form = new Form()) {
				var doc = Open(form, ps, a, b);
				NodeVisualization.GetFrom(a).SetPosition(20, 20);
				NodeVisualization.GetFrom(b).SetPosition(250, 200);
				Bitmap before = Shot(doc.Editor);
				Assert.True(Count(before, Color.Red) > 200);
				Assert.True(Count(before, Color.Lime) > 4 && Count(before, Color.Blue) > 4);
				Assert.Equal(0, Count(before, Color.Magenta));

				Assert.True(a.Out.TryConnect(b.In));
				Bitmap after = Shot(doc.Editor);
				Assert.True(Count(after, Color.Magenta) > 100);
			}
		}
	}
}
