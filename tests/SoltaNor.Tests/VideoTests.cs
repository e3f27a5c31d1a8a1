/*
 * Exercises the video-capture node, the video file player and an example node with a control
 * panel, each loaded from the registered node libraries into a graph under a live runtime. Each
 * test instance builds its own runtime, graph and scratch folder in the constructor, and tears
 * them down in Dispose. The Add, Set and Out helpers form the common path: a node is loaded, given
 * an input token and activated, then its output ports are polled. Capture and playback run
 * asynchronously, so results are awaited with SpinUntil under five-second limits.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.DirectShow;
using SoltaNor.Types.Imaging;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>The video nodes (bin/nodelibs/SoltaNor.Lib.DirectShow on the DirectShow stand-in) and the example node, run through the runtime.</summary>
	public class VideoTests : IDisposable {
		readonly Runtime runtime;
		readonly Graph graph = new Graph();
		/// <summary>
		/// A scratch folder unique to each test instance, so files from parallel or earlier runs
		/// cannot collide; Dispose deletes it with everything in it.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "sn-video-" + Guid.NewGuid().ToString("N"));

		public VideoTests() {
			// BinFolder must be initialized before its Path is handed to the runtime configuration
			// below.
			BinFolder.Init();
			Directory.CreateDirectory(dir);
			runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, null), MessageBus.DefaultInstance);
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			runtime.Children.Add(graph);
		}

		public void Dispose() {
			// Nodes are disposed from a snapshot (ToList), because disposing a node may change the
			// graph's Children while it is being walked.
			foreach (INode n in graph.Children.ToList()) n.Dispose();
			runtime.Dispose();
			Directory.Delete(dir, true);
		}

		INode Add(string type) {
			INode n = runtime.NodeFactory.LoadNode(type);
			// Fails right here if the type name is not registered, instead of with a null
			// reference later.
			Assert.NotNull(n);
			// Port defaults are set before the node joins the graph, so it is added with
			// initialized inputs.
			n.OnInitPortDefaults();
			graph.Children.Add(n);
			return n;
		}

		static void Set(INode n, string inPort, object value) {
			((InPort)n[inPort]).UpdateToken(new Token(value));
			// The new token only takes effect once the node is activated.
			n.Activate();
		}

		static object Out(INode n, string outPort) {
			return ((Port)n[outPort]).ReadCopy.Value;
		}

		static Control Panel(INode n) {
			return ((NodeControlPanelExtension)n.GetExtension("DNVisual:NodeControlPanel")).Control;
		}

		[Fact]
		public void VideoInputListsTheDeviceGrabsFramesAndStops() {
			INode input = Add("SoltaNor.Lib.DirectShow.NVideoInput");
			// The control panel lists the devices and gives the grabber the first.
			ComboBox devices = Panel(input).Controls.OfType<ComboBox>().Single();
			// Only one device is expected, so the combo box must hold exactly that single entry.
			Assert.Equal(new[] { "Test Picture Camera" }, devices.Items.Cast<object>().Select(d => d.ToString()));

			Set(input, "rec", true);
			Assert.True(SpinWait.SpinUntil(() => Out(input, "rgb") is RGBImage, 5000));
			var image = (RGBImage)Out(input, "rgb");
			Assert.Equal(new[] { 320, 240 }, new[] { image.R.Width, image.R.Height });
			Assert.Equal(320, Out(input, "width"));
			// The test picture's first bar is white, its last black (rows come top-down).
			Assert.Equal(new byte[] { 255, 255, 255, 0, 0, 0 }, new[] { image.R[0, 0], image.G[0, 239], image.B[39, 239], image.R[319, 0], image.G[319, 239], image.B[280, 0] });
			Assert.True(SpinWait.SpinUntil(() => (double)Out(input, "time") > 0.1, 5000));

			Set(input, "rec", false);
			// The pause lets a frame already in flight land before the reference time is read; the
			// time must then stay unchanged for 200 ms.
			Thread.Sleep(100);
			object last = Out(input, "time");
			Thread.Sleep(200);
			Assert.Equal(last, Out(input, "time"));

			// Removed while capturing, the node lets the device go.
			Set(input, "rec", true);
			// The grabber is a private field, read by reflection, so that its state can still be
			// checked after the node is gone.
			var grabber = (VideoInputGrabber)input.GetType().GetField("grabber", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(input);
			input.Dispose();
			Assert.False(grabber.IsInitialized);
		}

		[Fact]
		public void FilePlayerPlaysAnImageFileAsOneFrame() {
			string file = Path.Combine(dir, "frame.png");
			using (var bmp = new Bitmap(7, 5)) {
				// Two distinct corner pixels are set, so a flipped or transposed frame would put
				// the wrong colors at (0,0) and (6,4); PNG is lossless, so the values come back
				// exact.
				bmp.SetPixel(0, 0, Color.FromArgb(255, 10, 20));
				bmp.SetPixel(6, 4, Color.FromArgb(0, 128, 255));
				bmp.Save(file);
			}
			INode player = Add("SoltaNor.Lib.DirectShow.NVideoFilePlayer");
			Set(player, "file", new FileInfo(file));
			Set(player, "play", true);
			Assert.True(SpinWait.SpinUntil(() => Out(player, "rgb") is RGBImage, 5000));
			var image = (RGBImage)Out(player, "rgb");
			Assert.Equal(new[] { 7, 5 }, new[] { image.R.Width, image.R.Height });
			Assert.Equal(new byte[] { 255, 10, 20, 0, 128, 255 }, new[] { image.R[0, 0], image.G[0, 0], image.B[0, 0], image.R[6, 4], image.G[6, 4], image.B[6, 4] });
		}

		[Fact]
		public void FilePlayerReportsAFileItCannotPlay() {
			string file = Path.Combine(dir, "clip.avi");
			// The file has a video extension but holds text, so the player must reject it.
			File.WriteAllText(file, "no video");
			var reported = new ManualResetEvent(false);
			var bus = new MessageBus("video");
			// Only a message with id 420 whose text contains "not recognized" sets the event;
			// other traffic on the bus is ignored.
			bus.Message += m => { if (m.Id == 420 && m.Text.Contains("not recognized")) reported.Set(); };
			bus.AtachToTraceSource(Node.NodeTraceSource);
			SourceLevels level = Node.NodeTraceSource.Switch.Level;
			// The shared trace source's level is raised to Warning so the player's warning reaches
			// the bus; the finally block restores the old level and detaches, because the trace
			// source outlives this test.
			Node.NodeTraceSource.Switch.Level = SourceLevels.Warning;
			try {
				INode player = Add("SoltaNor.Lib.DirectShow.NVideoFilePlayer");
				Set(player, "file", new FileInfo(file));
				Assert.True(reported.WaitOne(5000));
			} finally {
				Node.NodeTraceSource.Switch.Level = level;
				bus.DetachFromTraceSource(Node.NodeTraceSource);
				bus.Dispose();
			}
		}

		[Fact]
		public void AFilePlayerWithoutAFileIsSavedAndReopened() {
			// The player gets no file input, so this checks that storing and restoring copes with
			// an empty file port.
			Add("SoltaNor.Lib.DirectShow.NVideoFilePlayer");
			string file = Path.Combine(dir, "player.xml");
			new XmlGraphStorage(runtime, file).Store(graph);
			IGraph loaded = new XmlGraphStorage(runtime, file).Restore();
			Assert.Equal("NVideoFilePlayer", loaded.Children.Single().GetType().Name);
			loaded.Dispose();
		}

		[Fact]
		public void SampleNodesPanelAnimatesWhileShown() {
			INode node = Add("SoltaNor.Examples.NSampleNode");
			var ext = (NodeControlPanelExtension)node.GetExtension("DNVisual:NodeControlPanel");
			using (var form = new Form { ClientSize = new Size(100, 100) }) {
				form.Controls.Add(ext.Control);
				form.Show();
				ext.OnShow();
				// OnShow starts the drawing changing, so two shots taken 300 ms of message pumping
				// apart must differ.
				Assert.NotEqual(Shot(ext.Control), ShotAfter(ext.Control, 300));
				ext.OnHide();
				// After OnHide the 100 ms wait lets any last repaint finish; from then on the
				// picture must stay the same.
				string still = ShotAfter(ext.Control, 100);
				Assert.Equal(still, ShotAfter(ext.Control, 300));
			}
		}

		/// <summary>The control's pixels after ms of running the message loop, as a string to compare.</summary>
		static string ShotAfter(Control c, int ms) {
			var until = DateTime.Now.AddMilliseconds(ms);
			// DoEvents pumps the message loop on the test thread, so timers and paints actually
			// run during the wait.
			while (DateTime.Now < until) { Application.DoEvents(); Thread.Sleep(10); }
			return Shot(c);
		}

		static string Shot(Control c) {
			using (var bmp = new Bitmap(c.Width, c.Height)) {
				c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
				var ms = new MemoryStream();
				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
				// The BMP bytes are turned into a Base64 string, so two shots can be compared by
				// value with Assert.Equal.
				return Convert.ToBase64String(ms.ToArray());
			}
		}
	}
}
