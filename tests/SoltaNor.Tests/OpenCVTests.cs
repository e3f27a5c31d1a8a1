/*
 * Feeds small hand-made images through the OpenCV nodes and compares the result pixels with values
 * worked out by hand. Nodes come from the runtime's factory into one graph. Run sets in-port
 * tokens, activates a node and waits for the first set token fired by the last node's first
 * out-port. Chain puts a feeding Source node in front of a row of connected nodes. Pixels flattens
 * any result image's Data array row by row into doubles, so one comparison serves byte and float
 * images.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using SoltaNor.Core;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The OpenCV nodes (bin/nodelibs/SoltaNor.Lib.OpenCV.dll) found by the runtime's node factory,
	/// placed in a graph as the editor places them, given images made for each job.
	/// </summary>
	public class OpenCVTests : IDisposable {
		readonly string ws = Path.Combine(Path.GetTempPath(), "sn-opencv-" + Guid.NewGuid().ToString("N"));
		readonly MessageBus bus = new MessageBus("opencv");
		readonly Runtime rt;
		readonly Graph graph = new Graph();

		/// <summary>
		/// 2x2 images for the combining tests: A is 10, 200 over 60, 255, and B is 20, 100 over 60,
		/// 15. For NcvAdd, 10 + 20 = 30 and 200 + 100 = 300, which saturates to 255 in a byte
		/// image.
		/// </summary>
		static readonly Image<Gray, byte> A = Gray8(2, 10, 200, 60, 255);
		static readonly Image<Gray, byte> B = Gray8(2, 20, 100, 60, 15);

		public OpenCVTests() {
			var config = new DefaultConfiguration(BinFolder.Path, ws);
			config.CheckFixConfiguration(bus);
			rt = new Runtime(config, bus);
			rt.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			// The graph joins the runtime before any node is placed in it.
			rt.Children.Add(graph);
		}

		public void Dispose() {
			rt.Dispose();
			bus.Dispose();
			// The workspace may never have been created, so it is deleted only if it is present.
			if (Directory.Exists(ws)) Directory.Delete(ws, true);
		}

		/// <summary>A feeding node, standing for whatever node delivers the image in a graph.</summary>
		class Source : Node {
			public readonly OutPort Out;
			public object Value;
			/// <summary>
			/// The port's type is the image's own type, so connections to the next node are checked
			/// against it.
			/// </summary>
			public Source(Type type) { Out = new OutPort(this, "out", type); }
			/// <summary>
			/// Work only sends Value on, so activating the source starts a chain.
			/// </summary>
			public override void Work() { Out.UpdateToken(Value); }
		}

		Node Place(string type) {
			// Node names are given without the library namespace.
			var n = (Node)rt.NodeFactory.LoadNode("SoltaNor.Lib.OpenCV." + type);
			Assert.NotNull(n);
			n.OnInitPortDefaults();
			graph.Children.Add(n);
			return n;
		}

		static InPort In(Node n, string name) { return n.InPorts.First(p => p.Name == name); }

		/// <summary>
		/// Sets the port values (name, value, ...), activates the first node and returns the first
		/// set token the last one fires (a connection change lets a node fire NotSet first).
		/// </summary>
		static Token Run(Node n, Node last, params object[] values) {
			Token result = default(Token);
			var fired = new ManualResetEvent(false);
			// Only the first token whose state is not NotSet is kept; WaitOne(0) tests the event
			// without waiting, so later firings leave result alone.
			last.OutPorts.First().Fired += (p, t) => { if (t.State != TokenState.NotSet && !fired.WaitOne(0)) { result = t; fired.Set(); } };
			// values alternates port name and value: name, value, name, value.
			for (int i = 0; i < values.Length; i += 2)
				In(n, (string)values[i]).UpdateToken(new Token(values[i + 1]));
			// All inputs are set before the single activation, so the node works on the full set.
			n.Activate();
			// Ten seconds bounds the wait for a result that may be produced on another thread.
			Assert.True(fired.WaitOne(10000), "no result");
			return result;
		}

		/// <summary>The image from a feeding node through the named nodes, each connected to the next.</summary>
		Token Chain(object image, params string[] nodes) {
			var source = new Source(image.GetType()) { Value = image };
			graph.Children.Add(source);
			Node last = source;
			foreach (string name in nodes) {
				Node n = Place(name);
				// Each node's first out-port goes to the next node's first in-port, and a refused
				// connection fails with that node's name.
				Assert.True(last.OutPorts.First().TryConnect(n.InPorts.First()), name);
				last = n;
			}
			return Run(source, last);
		}

		/// <summary>
		/// For a node that is both the one fed and the one whose output is awaited.
		/// </summary>
		static Token Run(Node n, params object[] values) { return Run(n, n, values); }

		static Image<Gray, byte> Gray8(int width, params byte[] v) {
			// Height is v.Length / width, and value i lands in row i / width, column i % width.
			// With width 2, the fourth value (i = 3) goes to row 1, column 1.
			var img = new Image<Gray, byte>(width, v.Length / width);
			for (int i = 0; i < v.Length; i++) img.Data[i / width, i % width, 0] = v[i];
			return img;
		}

		static Image<Gray, float> Gray32(int width, Func<int, int, double> f, int height) {
			var img = new Image<Gray, float>(width, height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++) img.Data[y, x, 0] = (float)f(x, y);
			return img;
		}

		/// <summary>The pixels of a result image, row by row.</summary>
		static double[] Pixels(Token t) {
			Assert.Equal(TokenState.Valid, t.State);
			// Data is read by reflection, so byte and float images go through the same code.
			var data = (Array)t.Value.GetType().GetProperty("Data").GetValue(t.Value);
			// Enumerating a multi-dimensional array runs the last index fastest, so a one-channel
			// pixel at (y, x) ends up at index y * width + x.
			return data.Cast<object>().Select(Convert.ToDouble).ToArray();
		}

		[Theory]
		[InlineData("NcvAdd", 30, 255, 120, 255)]
		[InlineData("NcvSub", 0, 100, 0, 240)]
		[InlineData("NcvAbsDiff", 10, 100, 0, 240)]
		[InlineData("NcvMax", 20, 200, 60, 255)]
		[InlineData("NcvMin", 10, 100, 60, 15)]
		[InlineData("NcvMul", 200, 255, 255, 255)]
		[InlineData("NcvDiv", 0, 2, 1, 17)]
		[InlineData("NcvAnd", 0, 64, 60, 15)]
		[InlineData("NcvOr", 30, 236, 60, 255)]
		[InlineData("NcvXor", 30, 172, 0, 240)]
		public void TwoImagesAreCombinedPerPixel(string node, params int[] expected) {
			// Each case gives A's and B's four pixels combined: NcvSub gives 10 - 20 saturated to
			// 0, then 100, 0 and 240; NcvDiv gives 200 / 100 = 2, 60 / 60 = 1 and 255 / 15 = 17.
			Assert.Equal(expected.Select(v => (double)v), Pixels(Run(Place(node), "img1", A, "img2", B)));
		}

		[Theory]
		[InlineData("NcvAddS", "value", 60, 250, 110, 255)]
		[InlineData("NcvSubS", "value", 0, 150, 10, 205)]
		[InlineData("NcvSubRS", "value", 40, 0, 0, 0)]
		[InlineData("NcvAndS", "value", 2, 0, 48, 50)]
		[InlineData("NcvOrS", "value", 58, 250, 62, 255)]
		[InlineData("NcvXorS", "value", 56, 250, 14, 205)]
		[InlineData("NcvMaxS", "value", 50, 200, 60, 255)]
		[InlineData("NcvMinS", "value", 10, 50, 50, 50)]
		[InlineData("NcvConvertScale", "shift", 60, 250, 110, 255)]
		[InlineData("NcvConvertScale", null, 10, 200, 60, 255)]
		[InlineData("NcvNot", null, 245, 55, 195, 0)]
		public void AnImageIsCombinedWithAScalar(string node, string port, params int[] pixels) {
			double[] expected = pixels.Select(v => (double)v).ToArray();
			Node n = Place(node);
			// Without a scalar port the node works on the image alone: NcvConvertScale returns A
			// unchanged, and NcvNot gives 255 minus each pixel, for example 255 - 10 = 245.
			if (port == null) {
				Assert.Equal(expected, Pixels(Run(n, "img", A)));
				return;
			}
			// Scalar ports take either a colour or a double, and the port's first supported type
			// decides which form of 50 is sent. Added to A this gives 60, 250, 110, and 255 + 50
			// saturated to 255.
			object value = In(n, port).SupportedTypes[0] == typeof(ColorType) ? new Gray(50) : (object)50.0;
			Assert.Equal(expected, Pixels(Run(n, "img", A, port, value)));
		}

		[Fact]
		public void AScalarFromAColourNodeIsAddedOnlyWhereTheMaskIsSet() {
			Node color = Place("NcvColorGray"), add = Place("NcvAddS");
			// The colour node's output feeds the value port, so Run activates the colour node and
			// waits on the add node.
			Assert.True(color.OutPorts.First().TryConnect(In(add, "value")));
			In(add, "img").UpdateToken(new Token(A));
			In(add, "mask").UpdateToken(new Token(Gray8(2, 255, 0, 255, 0)));
			// The mask keeps only the first column: 10 + 50 = 60 and 60 + 50 = 110, while the
			// masked-out pixels come out 0.
			Assert.Equal(new double[] { 60, 0, 110, 0 }, Pixels(Run(color, add, "value", 50.0)));

			// The two-image add follows a mask the same way: 10 + 20 = 30 and 60 + 60 = 120 where
			// the mask is set.
			Assert.Equal(new double[] { 30, 0, 120, 0 }, Pixels(Run(Place("NcvAdd"), "img1", A, "img2", B, "mask", Gray8(2, 1, 0, 1, 0))));
		}

		[Fact]
		public void ImagesAreComparedAndThresholded() {
			// A > B holds at 200 > 100 and at 255 > 15, and those pixels come out 255.
			Assert.Equal(new double[] { 0, 255, 0, 255 }, Pixels(Run(Place("NcvCmp"), "img1", A, "img2", B, "method", CMP_TYPE.CV_CMP_GT)));
			Assert.Equal(new double[] { 0, 255, 255, 255 }, Pixels(Run(Place("NcvCmpS"), "img", A, "value", 60.0, "method", CMP_TYPE.CV_CMP_GE)));
			// Only 200 and 255 lie above the threshold of 100.
			Assert.Equal(new double[] { 0, 255, 0, 255 }, Pixels(Run(Place("NcvThreshold"), "img", A, "thresh", 100.0, "max", 255.0)));
			// 200 and 60 lie in the range of 50 to 201, while 10 and 255 lie outside it.
			Assert.Equal(new double[] { 0, 255, 255, 0 }, Pixels(Run(Place("NcvInRangeS"), "img", A, "lowThresh", 50.0, "highThresh", 201.0)));
		}

		[Fact]
		public void FiltersSmoothDeriveAndShapeAnImage() {
			// A 5x5 black image with one pixel of 90 in the middle.
			var dot = Gray8(5, new byte[25]);
			dot.Data[2, 2, 0] = 90;
			double[] blur = Pixels(Run(Place("NcvSmooth"), "img", dot, "method", SMOOTH_TYPE.CV_BLUR, "p1", 3, "p2", 3));
			// A 3x3 box blur spreads the 90 over nine pixels, so the centre (index 12) and its
			// diagonal neighbour (index 6) get 10, and the corner (index 0) stays 0.
			Assert.Equal(new double[] { 10, 10, 0 }, new[] { blur[12], blur[6], blur[0] });

			// Dilating grows the dot to its 3x3 neighbourhood; eroding that gives the dot back.
			Assert.Equal(Pixels(new Token(dot)), Pixels(Chain(dot, "NcvDilate", "NcvErode")));

			// x steps of 10 give 4 * 2 * 10 with the 3x3 Sobel; x squared gives 2 in the Laplacian.
			double[] sobel = Pixels(Run(Place("NcvSobel"), "img", Gray32(5, (x, y) => 10 * x, 4), "xOrder", 1, "yOrder", 0, "apertureSize", 3));
			// Index 1 * 5 + 2 is row 1, column 2, an interior pixel.
			Assert.Equal(80, sobel[1 * 5 + 2]);
			double[] laplace = Pixels(Run(Place("NcvLaplace"), "img", Gray32(5, (x, y) => x * x, 4), "apertureSize", 1));
			// The second derivative of x squared is 2 at interior pixels; the comparison uses five
			// decimal places.
			Assert.Equal(2, laplace[2 * 5 + 2], 5);
		}

		[Fact]
		public void GeometryResizesAndFlipsAnImage() {
			// Pyramid up doubles each side, and a uniform image stays uniform at 80.
			var up = (Image<Gray, byte>)Run(Place("NcvPyrUp"), "img", Gray8(2, 80, 80, 80, 80)).Value;
			Assert.Equal(new[] { 4, 4 }, new[] { up.Width, up.Height });
			Assert.All(Pixels(new Token(up)), v => Assert.Equal(80, v));
			var down = (Image<Gray, byte>)Run(Place("NcvPyrDown"), "img", up).Value;
			// Going down halves the 4x4 back to the original 2x2 of 80s.
			Assert.Equal(Pixels(new Token(Gray8(2, 80, 80, 80, 80))), Pixels(new Token(down)));

			// A nearest-neighbour resize to 4x4 repeats each pixel: the first row reads 10, 10,
			// 200, 200 and the last reads 60, 60, 255, 255.
			double[] big = Pixels(Run(Place("NcvResize"), "img", A, "width", 4, "height", 4, "method", INTER.CV_INTER_NN));
			Assert.Equal(new double[] { 10, 10, 200, 200 }, big.Take(4));
			Assert.Equal(new double[] { 60, 60, 255, 255 }, big.Skip(12));

			// The flip's default method mirrors left and right.
			Assert.Equal(new double[] { 200, 10, 255, 60 }, Pixels(Run(Place("NcvFlip"), "img", A)));
		}

		[Fact]
		public void MatchTemplateFindsThePatchWhereItIs() {
			// A fixed seed gives the same random image on every run.
			var rnd = new Random(7);
			var img = Gray32(8, (x, y) => rnd.NextDouble(), 6);
			// The patch is the 3x3 area at column 5, row 2 of img.
			var patch = Gray32(3, (x, y) => img.Data[2 + y, 5 + x, 0], 3);
			double[] score = Pixels(Run(Place("NcvMatchTemplate"), "img1", img, "img2", patch, "method", TM_TYPE.CV_TM_SQDIFF));
			// The score image is (8 - 3 + 1) by (6 - 3 + 1), that is 6 x 4 = 24 values.
			Assert.Equal(6 * 4, score.Length);
			// The squared difference is least where the patch came from: row 2 of a width of 6,
			// column 5, which is index 17.
			Assert.Equal(2 * 6 + 5, Array.IndexOf(score, score.Min()));
		}

		[Theory]
		[InlineData("NcvDFT", "NcvIDFT")]
		[InlineData("NcvDCT", "NcvIDCT")]
		[InlineData("NcvExp", "NcvLog")]
		public void ATransformAndItsInverseGiveTheImageBack(string forward, string inverse) {
			// (x * 7 + y * 3) % 5 / 4.0 gives values in quarters from 0 to 1.
			var img = Gray32(5, (x, y) => (x * 7 + y * 3) % 5 / 4.0, 4);
			Assert.Equal(Pixels(new Token(img)), Pixels(Chain(img, forward, inverse)), new Tolerance());
			// The forward transform alone must change the image, so the round trip shows more than
			// a pass-through.
			Assert.NotEqual(Pixels(new Token(img)), Pixels(Chain(img, forward)), new Tolerance());
		}

		class Tolerance : System.Collections.Generic.IEqualityComparer<double> {
			/// <summary>
			/// Values within 1e-4 of each other count as equal, and the constant hash stays
			/// consistent with this loose Equals.
			/// </summary>
			public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-4; }
			public int GetHashCode(double d) { return 0; }
		}

		[Fact]
		public void ByteAndSingleImagesConvertBothWays() {
			double[] single = Pixels(Run(Place("NcvByte2Single"), "in", A));
			// Converting to single divides each byte by 255, which maps the values into 0 to 1.
			Assert.Equal(Pixels(new Token(A)).Select(v => v / 255), single, new Tolerance());

			// A byte image connects to a Single input through the library's converter.
			double[] back = Pixels(Chain(A, "NcvSingle2Byte"));
			// Back in bytes, each pixel may be off by at most 1.
			Assert.All(back.Zip(Pixels(new Token(A)), (x, y) => Math.Abs(x - y)), d => Assert.True(d <= 1));
		}

		[Fact]
		public void CaptureReportsNoCamera() {
			Node capture = Place("NcvCapture");
			// The first set token carries a null frame, since the capture yields no image.
			Token frame = Run(capture, "active", true);
			// Sets active back to false and activates again before the assert.
			In(capture, "active").UpdateToken(new Token(false));
			capture.Activate();
			Assert.Null(frame.Value);
		}

		[Fact]
		public void ImagesOfDifferentSizesGiveTheNodesErrorAndNoResult() {
			var warned = new ManualResetEvent(false);
			string text = null;
			// The handler keeps the text of the message with id 420 and signals that it came.
			bus.Message += m => { if (m.Id == 420) { text = m.Text; warned.Set(); } };
			bus.AtachToTraceSource(Node.NodeTraceSource);
			SourceLevels level = Node.NodeTraceSource.Switch.Level;
			// Lowering the switch to Warning lets the node's warning through to the bus; the old
			// level is put back in finally.
			Node.NodeTraceSource.Switch.Level = SourceLevels.Warning;
			try {
				Node add = Place("NcvAdd");
				bool fired = false;
				add.OutPorts.First().Fired += (p, t) => fired |= t.State != TokenState.NotSet;
				In(add, "img1").UpdateToken(new Token(A));
				// A 3x3 image against A's 2x2 makes the add fail.
				In(add, "img2").UpdateToken(new Token(Gray8(3, new byte[9])));
				add.Activate();
				Assert.True(warned.WaitOne(10000));
				Assert.Contains("Sizes of input arguments do not match", text);
				// No token other than NotSet was fired, so the failing add gave no result.
				Assert.False(fired);
			} finally {
				Node.NodeTraceSource.Switch.Level = level;
				// The trace source is static, so it is detached to keep later tests from reporting
				// into this bus.
				bus.DetachFromTraceSource(Node.NodeTraceSource);
			}
		}
	}
}
