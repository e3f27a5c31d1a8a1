/*
 * Runs the library's Basic, Mathematics, Text, OS and Network nodes in graphs built through the
 * inherited Add, Set and Connect, over the default message bus. Most tests set inputs and read
 * out-ports at once with Out, which returns the token so its state can be checked as well as its
 * value. Record collects every value passing an out-port, for tests that need the sequence rather
 * than the last value. The network and note tests also wait on a socket or render the editor into
 * a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>The library's Basic, Mathematics, Text, OS and Network nodes in graphs run as the editor runs them.</summary>
	public class LibTests : LibraryGraph {
		public LibTests() : base(MessageBus.DefaultInstance) {
		}

		static Token Out(INode n, string outPort) {
			// Returns the token whatever its state, so callers can assert NotSet or Invalid.
			return ((Port)n[outPort]).ReadCopy;
		}

		static List<object> Record(INode n, string outPort) {
			var values = new List<object>();
			((Port)n[outPort]).TokenUpdate += (p, t) => values.Add(t.Value);
			return values;
		}

		[Fact]
		public void NodesAreFoundWithTheirResourceTexts() {
			var lib = runtime.NodeFactory.NodeTypeWrappers.Where(w => w.Type.Assembly.GetName().Name == "SoltaNor.Lib").ToList();
			// More than 60 library node types are expected, and the count is shown in the failure
			// message.
			Assert.True(lib.Count > 60, "found " + lib.Count);
			// A caption or group still starting with "#", or the fallback description, means the
			// resource text for that node was not found.
			Assert.DoesNotContain(lib, w => w.Caption.StartsWith("#") || w.Group.StartsWith("#") || w.Description == "Description not found.");
			Assert.Contains(lib, w => w.Caption == "Division" && w.Group == "Mathematics/Operators");
		}

		[Fact]
		public void BasicNodesPassAnEnumerationOnAsAStream() {
			INode enu = Add("Basic.NEnumeration"), split = Add("Basic.NStatusSplitter"), merger = Add("Basic.NMerger");
			INode place = Add("Basic.NPlace"), stream = Add("Basic.NStream"), info = Add("Basic.NTokenInfo"), strip = Add("Basic.NStripStream");
			Connect(enu, "element", split, "in");
			Connect(split, "validOut", merger, "a");
			Connect(split, "invalidOut", merger, "b");
			Connect(merger, "out", place, "in");
			Connect(place, "out", stream, "in");
			Connect(stream, "out", info, "in");
			Connect(stream, "out", strip, "in");
			var values = Record(place, "out");
			var samples = new List<Token>();
			((Port)stream["out"]).TokenUpdate += (p, t) => samples.Add(t);

			Set(enu, "enumeration", new List<int> { 4, 5, 6 });

			// Valid and invalid elements both reach the place through the merger, so all three
			// pass in order.
			Assert.Equal(new object[] { 4, 5, 6 }, values);
			// The stream node numbers the samples of its own stream one by one.
			Assert.Equal(samples[0].Index + 2, samples[2].Index);
			Assert.Equal(samples[2].Index, Out(info, "index").Value);
			Assert.Equal(TokenState.Valid, Out(info, "state").Value);
			Assert.StartsWith("Stream_", ((Stream)Out(info, "stream").Value).Name);
			Assert.Equal(6, Out(strip, "out").Value);
			// Stripping keeps the value and drops the stream it belonged to.
			Assert.Null(Out(strip, "out").Stream);
		}

		[Fact]
		public void BasicNodesFollowTheTrigger() {
			INode trig = Add("Basic.NTrigger"), sw = Add("Basic.NSwitch"), sel = Add("Basic.NSelection");
			INode gate = Add("Basic.NGate"), tm = Add("Basic.NTriggerMerger");
			Connect(trig, "value", sw, "cond");
			Connect(trig, "value", sel, "cond");
			Connect(trig, "value", gate, "trigger");
			Connect(trig, "value", tm, "a");
			Connect(gate, "out", tm, "b");
			Set(sel, "inTrue", "on");
			Set(sel, "inFalse", "off");
			Set(gate, "value", 2.5);
			// The gate holds its value until it is triggered.
			Assert.Equal(TokenState.NotSet, Out(gate, "out").State);
			var routed = Record(sw, "outTrue");

			trig.OnDefaultCommand();

			// The switch's data input is mandatory: unconnected and without a value, the switch waits.
			Assert.Empty(routed);
			Assert.Equal("on", Out(sel, "out").Value);
			Assert.Equal(2.5, Out(gate, "out").Value);
			Assert.Same(ControlTrigger.Instance, Out(tm, "out").Value);
			Set(sw, "in", 42);
			// Setting the data afterwards routes it at once, using the condition already held.
			Assert.Equal(new object[] { 42 }, routed);
			trig.OnDefaultCommand();
			// The second trigger turns the condition the other way, as both the switch and the
			// selection show.
			Assert.Equal(42, Out(sw, "outFalse").Value);
			Assert.Equal("off", Out(sel, "out").Value);
		}

		[Fact]
		public void IterationAndListItemWalkAList() {
			var list = new List<string> { "x", "y" };
			INode trig = Add("Basic.NTrigger"), it = Add("Basic.NIteration"), item = Add("Basic.NListItem");
			Connect(trig, "value", it, "step");
			Set(it, "iterable", list);
			var items = Record(it, "item");
			trig.OnDefaultCommand();
			trig.OnDefaultCommand();
			Assert.Equal(new object[] { "x", "y" }, items);
			trig.OnDefaultCommand();
			// After two steps over two items, the third step gives the end trigger instead of an
			// item.
			Assert.Same(ControlTrigger.Instance, Out(it, "end").Value);

			Set(item, "iterable", list);
			Set(item, "indexIn", 1);
			Assert.Equal("y", Out(item, "item").Value);
			Assert.Equal(2, Out(item, "count").Value);
			// An index out of range gives no item but the out-of-range trigger.
			Set(item, "indexIn", 5);
			// 5 is beyond the two items.
			Assert.Same(ControlTrigger.Instance, Out(item, "outOfRange").Value);
		}

		[Fact]
		public void StringLogThisAndUniOutputShowWhatTheyGet() {
			INode log = Add("Basic.NLog"), self = Add("Basic.NThis"), uni = Add("Basic.NUniOutput");
			INode str = Add("Basic.NString"), ext = Add("Basic.NPortExtender");
			// The node returns the graph it is placed in.
			Assert.Same(graph, Out(self, "graph").Value);
			// The editor asks for the log's view port when the node is added.
			var box = (TextBox)log.GetExtensions(typeof(ViewPortExtension)).Cast<ViewPortExtension>().Single().ViewPortControl;
			var label = ((NodeControlPanelExtension)uni.GetExtension(NodeControlPanelExtension.EXT_ID)).Control;
			Connect(ext, "out", log, "in");
			Connect(ext, "out", uni, "input");
			Connect(str, "stringOut", ext, "in");
			Set(str, "stringIn", "hello");
			// The log writes each token as one line, which includes its state and value.
			Assert.Contains("V, -, 00000, \"hello\"", box.Text);
			Assert.Equal("hello", label.Text);
			log.OnDefaultCommand();
			// The log's default command clears it.
			Assert.Equal("", box.Text);
		}

		[Fact]
		public void MathematicsNodesComputeOnRealValues() {
			INode pi = Add("Mathematics.NPi"), half = Add("Mathematics.Operators.NDivision"), sin = Add("Mathematics.Trig.NSine");
			INode e = Add("Mathematics.NEuler"), ln = Add("Mathematics.Operators.NLogarithm"), sum = Add("Mathematics.Operators.NAddition");
			INode cmp = Add("Mathematics.Operators.NComparison"), and = Add("Mathematics.Logic.NAnd"), not = Add("Mathematics.Logic.NNot");
			Connect(pi, "pi", half, "a");
			Set(half, "b", 2.0);
			Connect(half, "result", sin, "value");
			Connect(e, "e", ln, "value");
			Connect(sin, "result", sum, "a");
			Connect(ln, "result", sum, "b");
			// sin(pi / 2) + ln(e) = 1 + 1 = 2, checked to 12 decimal places.
			Assert.Equal(2.0, (double)Out(sum, "result").Value, 12);

			Connect(sum, "result", cmp, "a");
			Set(cmp, "b", 2.0);
			Set(cmp, "mode", Enum.Parse(((InPort)cmp["mode"]).SupportedTypes[0], "GreaterEqual"));
			Connect(cmp, "result", and, "a");
			Set(and, "b", true);
			Connect(and, "result", not, "value");
			// 2 >= 2 is true, and true AND true is true; the NOT node then gives false.
			Assert.Equal(true, Out(and, "result").Value);
			Assert.Equal(false, Out(not, "result").Value);

			INode bits = Add("Mathematics.Binary.NBinaryAnd"), max = Add("Mathematics.Operators.NMaximum");
			Set(bits, "a", 12L);
			Set(bits, "b", 10L);
			// 12 AND 10 is binary 1100 AND 1010 = 1000, which is 8.
			Assert.Equal(8L, Out(bits, "result").Value);
			Set(max, "a", 3);
			Set(max, "b", 7);
			Assert.Equal(7, Out(max, "result").Value);
		}

		[Fact]
		public void MathematicsNodesMarkResultsOutsideTheirDomainInvalid() {
			INode div = Add("Mathematics.Operators.NDivision"), root = Add("Mathematics.Operators.NSquareRoot");
			Set(div, "a", 7.0);
			Set(div, "b", 0.0);
			Assert.Equal(TokenState.Invalid, Out(div, "result").State);
			Set(root, "value", -1.0);
			Assert.Equal(TokenState.Invalid, Out(root, "result").State);
			Set(root, "value", 9.0);
			Assert.Equal(3.0, Out(root, "result").Value);
		}

		[Fact]
		public void MatrixBoxNormalizerAndViewer() {
			INode box = Add("Mathematics.NMatrixBox3x3"), norm = Add("Mathematics.NNormalizer"), viewer = Add("Mathematics.NMatrixViewer");
			var display = (Control)viewer.GetExtensions(typeof(ViewPortExtension)).Cast<ViewPortExtension>().Single().ViewPortControl;
			// The matrix converter registered by the library joins Matrix<float> to IMDO<double>.
			Connect(box, "matrix", norm, "input");
			Connect(norm, "output", viewer, "in");
			var panel = ((NodeControlPanelExtension)box.GetExtension(NodeControlPanelExtension.EXT_ID)).Control;
			var fields = panel.Controls.OfType<NumericUpDown>().ToList();
			fields[0].Value = 2;
			fields[8].Value = 6;
			// The box's matrix is only sent when its button is pressed.
			panel.Controls.OfType<Button>().Single().PerformClick();

			var result = (SoltaNor.Types.Base.IMDO<double>)Out(norm, "output").Value;
			// Fields 0 and 8 are two diagonal entries, 2 and 6, with zeros elsewhere; normalised
			// to the largest value they become 1/3 and 1, and a zero stays 0.
			Assert.Equal(1.0 / 3, result.GetValue(0, 0), 6);
			Assert.Equal(1.0, result.GetValue(2, 2), 6);
			Assert.Equal(0.0, result.GetValue(1, 1), 6);
			// The viewer's width is read by reflection, and shows the 3 by 3 matrix reached it.
			Assert.Equal(3, display.GetType().GetProperty("DataWidth").GetValue(display));
		}

		[Fact]
		public void TextNodesTransformAndEncodeStrings() {
			INode up = Add("Text.NStringToUpper"), rev = Add("Text.NStringReverse"), sub = Add("Text.NStringSubstring");
			INode rep = Add("Text.NStringReplace"), trim = Add("Text.NStringTrim"), match = Add("Text.NStringMatch");
			Connect(up, "result", rev, "source");
			Connect(rev, "result", sub, "source");
			Connect(sub, "result", rep, "haystack");
			Set(sub, "start", 1);
			Set(sub, "length", 3);
			Set(rep, "needle", "L");
			Set(rep, "replace", "l");
			Set(up, "source", "Hello");
			// "Hello" upper-cased and reversed gives "OLLEH".
			Assert.Equal("OLLEH", Out(rev, "result").Value);
			// From "OLLEH", start 1 and length 3 give "LLE", and replacing "L" with "l" gives
			// "llE".
			Assert.Equal("llE", Out(rep, "result").Value);
			// Without chars, white space is trimmed.
			Set(trim, "source", " **ab*\t");
			// Leading space and trailing tab are removed but the asterisks stay.
			Assert.Equal("**ab*", Out(trim, "result").Value);
			Assert.Equal(TokenState.Valid, Out(trim, "result").State);
			Set(trim, "chars", "*");
			Set(trim, "source", "**ab*");
			// With "*" as chars only asterisks are trimmed.
			Assert.Equal("ab", Out(trim, "result").Value);
			Set(match, "needle", "[0-9]+");
			Set(match, "regex", true);
			Set(match, "haystack", "abc123def");
			Assert.Equal("123", Out(match, "match").Value);

			INode enc = Add("Text.NStringEncode"), b64 = Add("Text.NEncodeToBase64"), unb64 = Add("Text.NDecodeFromBase64"), dec = Add("Text.NStringDecode");
			// Both ends take their encoding enum from the port's first supported type, so encode
			// and decode use the same one.
			foreach (INode n in new[] { enc, dec }) Set(n, "encoding", Enum.Parse(((InPort)n["encoding"]).SupportedTypes[0], "UTF8"));
			Connect(up, "result", enc, "string");
			Connect(enc, "bytes", b64, "data");
			Connect(b64, "string", unb64, "string");
			Connect(unb64, "data", dec, "bytes");
			Assert.Equal("SEVMTE8=", Out(b64, "string").Value);
			// The round trip through bytes and Base64 gives back the upper-cased string.
			Assert.Equal("HELLO", Out(dec, "string").Value);

			// A source that is no string gives no result.
			Set(up, "source", 42);
			// The earlier result is not kept; the result goes back to unset.
			Assert.Equal(TokenState.NotSet, Out(up, "result").State);
		}

		[Fact]
		public void ShellCommandRunsACommandAndHandsOutItsProcess() {
			INode trig = Add("Basic.NTrigger"), shell = Add("OS.NShellCommand");
			Connect(trig, "value", shell, "trigger");
			trig.OnDefaultCommand();
			// Without a command the node stays idle.
			Assert.Equal(TokenState.NotSet, Out(shell, "process").State);
			Set(shell, "command", "sh");
			Set(shell, "args", "-c \"exit 3\"");
			// Setting command and arguments alone starts nothing either; only the next trigger
			// does.
			Assert.Equal(TokenState.NotSet, Out(shell, "process").State);

			trig.OnDefaultCommand();

			var process = (Process)Out(shell, "process").Value;
			// The process runs on its own; waiting up to 10 s before reading the exit code.
			Assert.True(process.WaitForExit(10000));
			Assert.Equal(3, process.ExitCode);
			// The trigger is passed on once the process has been started.
			Assert.Same(ControlTrigger.Instance, Out(shell, "triggerOut").Value);
		}

		[Fact]
		public void TransmitterSendsAValueThatTheReceiverHandsOn() {
			// A random port in 30000 to 39999 makes a clash with another listener less likely.
			int port = new Random().Next(30000, 40000);
			INode rx = Add("Network.NReceiver"), tx = Add("Network.NTransmitter");
			var received = new List<Token>();
			var arrived = new ManualResetEvent(false);
			((Port)rx["data"]).TokenUpdate += (p, t) => { received.Add(t); arrived.Set(); };
			// Receiver and transmitter are matched on host, port and channel.
			foreach (INode n in new[] { rx, tx }) {
				Set(n, "host", "localhost");
				Set(n, "port", port);
				Set(n, "channel", "lib");
			}
			try {
				Set(tx, "data", new List<int> { 1, 2 });
				Assert.True(arrived.WaitOne(10000));
				Assert.Equal(new List<int> { 1, 2 }, received[0].Value);
				Assert.Equal(TokenState.Valid, received[0].State);
			} finally {
				// The graph is disposed even when the wait fails.
				graph.Dispose();
			}
		}

		[Fact]
		public void NoteIsDrawnInTheEditorInTheThemesNoteColour() {
			paint.Info = Color.Lime;
			INode note = Add("Basic.NNote");
			// The note is placed at 20, 20 so it lies inside the editor's view.
			NodeVisualization.GetFrom(note).SetPosition(20, 20);
			var doc = new GraphDocument(graph);
			doc.Editor = new Editor(new EditorControl { Dock = DockStyle.Fill }, paint);
			using (var form = new Form { ClientSize = new Size(400, 300) }) {
				form.Controls.Add(doc.Editor.Control);
				form.Show();
				Control view = doc.Editor.Control.ViewControl;
				var bmp = new Bitmap(view.Width, view.Height);
				view.DrawToBitmap(bmp, new Rectangle(Point.Empty, view.Size));
				int lime = 0;
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).ToArgb() == Color.Lime.ToArgb()) lime++;
				// More than 5625 lime pixels, half of a 150 by 75 area, are required; the count is
				// shown on failure.
				Assert.True(lime > 150 * 75 / 2, "note pixels: " + lime);
			}
		}
	}
}
