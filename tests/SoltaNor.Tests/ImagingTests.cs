/*
 * Runs the node library's imaging nodes in graphs built through the inherited Add, Set and
 * Connect, with inputs read by the library's own file source. Each test instance makes its own
 * directory in the temp path and removes it in Dispose, together with the message bus passed to
 * the base. Source writes given ARGB pixels to a PNG there, and GraySource builds pixels whose
 * level the source's Gray output returns. Out reads an out-port and fails unless its token is
 * valid; Rows turns a byte matrix into rows for comparison. Tests assert right after setting
 * inputs, expecting the results to be ready by then.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using de.torriren.controls;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Imaging;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The imaging nodes of bin/nodelibs/SoltaNor.Lib in graphs run as the editor runs them, on images
	/// written to files made for each job and read by the library's own file source.
	/// </summary>
	public class ImagingTests : LibraryGraph {
		/// <summary>
		/// The random part keeps the directories of separate test instances apart.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "sn-imaging-" + Guid.NewGuid().ToString("N"));

		public ImagingTests() : base(new MessageBus("imaging")) {
			Directory.CreateDirectory(dir);
		}

		public override void Dispose() {
			base.Dispose();
			// The bus is a private instance created in the constructor, so it is disposed here
			// after the base.
			bus.Dispose();
			Directory.Delete(dir, true);
		}

		static T Out<T>(INode n, string outPort) {
			Token t = ((Port)n[outPort]).ReadCopy;
			// A token that is not valid fails here rather than in the cast.
			Assert.Equal(TokenState.Valid, t.State);
			return (T)t.Value;
		}

		/// <summary>A PNG of the given pixels (rows of ARGB values), read by a file source.</summary>
		INode Source(params int[][] rows) {
			// A fresh name per call keeps several sources in one test from sharing a file.
			string file = Path.Combine(dir, "in" + Guid.NewGuid().ToString("N") + ".png");
			// Width comes from the first row and height from the number of rows, so every row must
			// be at least as long as the first.
			using (var bmp = new Bitmap(rows[0].Length, rows.Length)) {
				for (int y = 0; y < rows.Length; y++)
					for (int x = 0; x < rows[y].Length; x++) bmp.SetPixel(x, y, Color.FromArgb(rows[y][x]));
				bmp.Save(file);
			}
			INode src = Add("Imaging.NFileSource");
			// Setting the file is what makes the source read it and fill its outputs.
			Set(src, "file", new FileInfo(file));
			return src;
		}

		/// <summary>A grey image (the file source's Gray output) of the given levels.</summary>
		INode GraySource(params byte[][] rows) {
			// The unchecked cast is needed because 0xFF000000 is out of range for int. Each level
			// goes into the green byte of an opaque pixel: 100 becomes 0xFF006400. The first test
			// shows the Gray output giving the green channel back (red 0, green 255, grey 0x80 to
			// 128).
			return Source(rows.Select(r => r.Select(v => unchecked((int)0xFF000000) | v << 8).ToArray()).ToArray());
		}

		static byte[][] Rows(Matrix<byte> m) {
			// The matrix is indexed [x, y], so each inner array is one row y walked along x.
			return Enumerable.Range(0, m.Height).Select(y => Enumerable.Range(0, m.Width).Select(x => m[x, y]).ToArray()).ToArray();
		}

		/// <summary>
		/// Six opaque ARGB values; the first test lays them out as a 3 by 2 image, three to a row.
		/// </summary>
		static readonly int[] Colours = { unchecked((int)0xFFFF0000), unchecked((int)0xFF00FF00), unchecked((int)0xFF0000FF),
			unchecked((int)0xFFFFFFFF), unchecked((int)0xFF808080), unchecked((int)0xFF000000) };

		[Fact]
		public void FileSourceReadsAPngAndFileDrainWritesIt() {
			INode src = Source(Colours.Take(3).ToArray(), Colours.Skip(3).ToArray()), drain = Add("Imaging.NFileDrain");
			Assert.Equal(3, Out<int>(src, "width"));
			Assert.Equal(2, Out<int>(src, "height"));
			// The Gray row values equal the green byte of each colour: red 0, green 255, blue 0,
			// white 255, grey 128, black 0.
			Assert.Equal(new[] { new byte[] { 0, 255, 0 }, new byte[] { 255, 128, 0 } }, Rows(Out<Matrix<byte>>(src, "Gray")));

			string file = Path.Combine(dir, "out.bmp");
			Set(drain, "typ", NFileDrain.FileTyp.BMP);
			Set(drain, "file", new FileInfo(file));
			Connect(src, "ARGB", drain, "image");
			// Activating the source again pushes its image to the drain just connected.
			src.Activate();
			Assert.True(Out<bool>(drain, "finished"));
			using (var bmp = new Bitmap(file))
				for (int i = 0; i < 6; i++) Assert.Equal(Colours[i], bmp.GetPixel(i % 3, i / 3).ToArgb());
		}

		[Fact]
		public void AFileThatDoesNotExistIsReported() {
			string text = null;
			// Only the message with id 426 is captured.
			bus.Message += m => { if (m.Id == 426) text = m.Text; };
			bus.AtachToTraceSource(Node.NodeTraceSource);
			SourceLevels level = Node.NodeTraceSource.Switch.Level;
			// Warnings only reach the bus when the trace level lets them through. The old level is
			// saved and restored in the finally block, since the trace source is static and shared
			// with other tests.
			Node.NodeTraceSource.Switch.Level = SourceLevels.Warning;
			try {
				INode src = Add("Imaging.NFileSource");
				Set(src, "file", new FileInfo(Path.Combine(dir, "missing.png")));
				// No image is produced for a missing file; the ARGB port stays unset rather than
				// invalid.
				Assert.Equal(TokenState.NotSet, ((Port)src["ARGB"]).ReadCopy.State);
				// The report reaches the bus asynchronously, so it is polled for up to 50 times
				// 100 ms.
				for (int i = 0; i < 50 && text == null; i++) System.Threading.Thread.Sleep(100);
				Assert.Contains("missing.png", text);
			} finally {
				Node.NodeTraceSource.Switch.Level = level;
				bus.DetachFromTraceSource(Node.NodeTraceSource);
			}
		}

		[Fact]
		public void ARawFileIsReadThroughItsDialog() {
			string raw = Path.Combine(dir, "pic.raw");
			// Eight bytes: at 2 by 1 RGB the pixel data is six bytes, so the reader has to find a
			// two-byte header (9, 9) in front of pixels (10, 20, 30) and (40, 50, 60).
			File.WriteAllBytes(raw, new byte[] { 9, 9, 10, 20, 30, 40, 50, 60 });
			// The user gives the size 2 x 1, leaves the header to be found and clears "invert", then OK.
			EventHandler answer = (s, e) => {
				// The handler runs on each idle event; until the dialog is open it does nothing.
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "RAWReaderForm");
				if (form == null) return;
				Func<string, Control> c = name => form.Controls.Find(name, true).Single();
				((NumericUpDown)c("numWidth")).Value = 2;
				((NumericUpDown)c("numHeight")).Value = 1;
				((CheckBox)c("chkInvert")).Checked = false;
				((Button)c("btnOK")).PerformClick();
			};
			// The dialog is modal and opens inside Set, so its answer has to come from an idle
			// handler on the same thread. The handler is removed in finally so it cannot act in
			// later tests.
			Application.Idle += answer;
			INode src = Add("Imaging.NFileSource");
			try {
				Set(src, "file", new FileInfo(raw));
			} finally {
				Application.Idle -= answer;
			}
			var rgb = Out<RGBImage>(src, "RGB");
			// Red takes the first byte of each pixel and blue the third, which shows the header
			// was skipped and "invert" left the order as is.
			Assert.Equal(new[] { new byte[] { 10, 40 } }, Rows(rgb.R));
			Assert.Equal(new[] { new byte[] { 30, 60 } }, Rows(rgb.B));
		}

		[Fact]
		public void AColourImageSplitsIntoChannelsAndMergesBack() {
			// The first pixel is half transparent, 0x7F102030: alpha 0x7F, red 0x10, green 0x20,
			// blue 0x30.
			INode src = Source(new[] { 0x7F102030, unchecked((int)0xFFFFFFFF) }), split = Add("Imaging.NARGBSplitter"), merge = Add("Imaging.NARGBMerger");
			Connect(src, "ARGB", split, "image");
			// All four channels are wired so the merger has every input.
			foreach (string c in new[] { "A", "R", "G", "B" }) Connect(split, c, merge, c);
			Assert.Equal(new[] { new byte[] { 0x10, 255 } }, Rows(Out<Matrix<byte>>(split, "R")));
			Assert.Equal(new[] { new byte[] { 0x7F, 255 } }, Rows(Out<Matrix<byte>>(split, "A")));
			var argb = Out<ARGBImage>(merge, "ARGB");
			Assert.Equal(new[] { new byte[] { 0x30, 255 } }, Rows(argb.B));
			Assert.Equal(new[] { new byte[] { 0x7F, 255 } }, Rows(argb.A));
			// Channels left unconnected are optional: a missing alpha is opaque, a missing colour black.
			INode redOnly = Add("Imaging.NARGBMerger");
			Connect(split, "R", redOnly, "R");
			var red = Out<ARGBImage>(redOnly, "ARGB");
			Assert.Equal(new[] { new byte[] { 255, 255 } }, Rows(red.A));
			Assert.Equal(new[] { new byte[] { 0, 0 } }, Rows(red.G));
		}

		[Fact]
		public void RgbToHsbAndBackGivesTheImageBack() {
			// The second row ends in three zero pixels, which are transparent black.
			INode src = Source(Colours, new[] { unchecked((int)0xFF336699), unchecked((int)0xFFC08040), unchecked((int)0xFF20E0A0), 0, 0, 0 });
			INode hsb = Add("Imaging.NRGB2HSB"), rgb = Add("Imaging.NHSB2RGB");
			Connect(src, "ARGB", hsb, "rgb");
			foreach (string c in new[] { "A", "H", "S", "B" }) Connect(hsb, c, rgb, c);
			// Pure red at (0,0) has full brightness; the grey at (4,0) has no saturation.
			Assert.Equal(255, Out<Matrix<byte>>(hsb, "B")[0, 0]);
			Assert.Equal(0, Out<Matrix<byte>>(hsb, "S")[4, 0]);
			var original = Out<ARGBImage>(src, "ARGB");
			var back = Out<ARGBImage>(rgb, "ARGB");
			foreach (string c in new[] { "R", "G", "B" })
				for (int y = 0; y < 2; y++)
					for (int x = 0; x < 6; x++) Assert.InRange(back[c][x, y] - original[c][x, y], -3, 3);
		}
			[Fact]
		public void ConvolutionWithAKnownKernel() {
			INode src = GraySource(new byte[] { 0, 0, 255, 255, 255 }), conv = Add("Imaging.NConvolution");
			Set(conv, "kernel", new Matrix<float>(new float[,] { { -1 }, { 0 }, { 1 } }));
			Connect(src, "Gray", conv, "source");
			// A single-row image run through a three-value kernel; the expected row is the node's
			// full output, borders included.
			Assert.Equal(new[] { new byte[] { 0, 255, 255, 127, 0 } }, Rows(Out<Matrix<byte>>(conv, "result")));
		}

		[Fact]
		public void ThresholdSplitsAtItsValue() {
			INode src = GraySource(new byte[] { 50, 99, 100, 200 }), seg = Add("Imaging.NGlobalSegmentation");
			Set(seg, "threshold", (byte)100);
			Connect(src, "Gray", seg, "source");
			// 99 falls below and 100 itself falls above, so a pixel equal to the threshold becomes
			// 255.
			Assert.Equal(new[] { new byte[] { 0, 0, 255, 255 } }, Rows(Out<Matrix<byte>>(seg, "result")));
		}

		[Fact]
		public void LookupMapsThroughTheTransferFunction() {
			INode src = GraySource(new byte[] { 50, 100, 150, 200, 250 }), fn = Add("Imaging.NSFunction"), look = Add("Imaging.NLookup");
			Set(fn, "inMin", (byte)100);
			Set(fn, "inMax", (byte)200);
			Connect(fn, "function", look, "transferFunction");
			Connect(src, "Gray", look, "source");
			// Below inMin maps to 0, above inMax to 255, and the midpoint 150 to 127: (150 - 100)
			// * 255 / 100 truncated.
			Assert.Equal(new[] { new byte[] { 0, 0, 127, 255, 255 } }, Rows(Out<Matrix<byte>>(look, "result")));
		}

		[Fact]
		public void ResamplingAndImagePartGiveTheirPixels() {
			INode src = GraySource(new byte[] { 10, 20, 30 }), res = Add("Imaging.NResampling"), part = Add("Imaging.NImagePart");
			Set(res, "width", 6);
			Set(res, "height", 2);
			Set(res, "method", NResampling.Method.NearestNeighbor);
			Set(part, "rect", new Rectangle(1, 0, 2, 1));
			Connect(src, "Gray", res, "source");
			Connect(src, "Gray", part, "source");
			var row = new byte[] { 10, 10, 20, 20, 30, 30 };
			// Nearest neighbour from 3 to 6 columns repeats each pixel twice, and the single row
			// is repeated to fill both output rows.
			Assert.Equal(new[] { row, row }, Rows(Out<Matrix<byte>>(res, "result")));
			// The rectangle starts at x 1, is 2 wide and 1 high, giving the source's second and
			// third pixels.
			Assert.Equal(new[] { new byte[] { 20, 30 } }, Rows(Out<Matrix<byte>>(part, "result")));
		}

		[Fact]
		public void NeighbourSelectTakesTheMedian() {
			INode src = GraySource(new byte[] { 10, 20, 30 }, new byte[] { 40, 250, 60 }, new byte[] { 70, 80, 90 });
			INode sel = Add("Imaging.NNeighbourSelect");
			Set(sel, "method", NeighbourMethod.Median);
			Set(sel, "radius", 1);
			Connect(src, "Gray", sel, "source");
			// At the border only pixels inside the image count, and an even count takes the upper
			// middle value. Corner (0,0) sorts 10, 20, 40, 250 and gives 40. The centre sorts all
			// nine and gives 60.
			Assert.Equal(new[] { new byte[] { 40, 40, 60 }, new byte[] { 70, 60, 80 }, new byte[] { 80, 80, 90 } },
				Rows(Out<Matrix<byte>>(sel, "result")));
		}

		[Fact]
		public void HomogeneityOfAColourImageTakesAllThreeChannels() {
			INode src = Source(new[] { unchecked((int)0xFF000000), unchecked((int)0xFF5A1E00) }), hom = Add("Imaging.NHomogeneity");
			Connect(src, "RGB", hom, "source");
			// The second pixel's mean differences in R, G and B are 45, 15 and 0.
			Assert.Equal(new[] { new byte[] { 0, 20 } }, Rows(Out<Matrix<byte>>(hom, "result")));
			Set(hom, "binary", true);
			// In binary mode the homogeneous pixel becomes 255 and the other 0.
			Assert.Equal(new[] { new byte[] { 255, 0 } }, Rows(Out<Matrix<byte>>(hom, "result")));
		}

		[Fact]
		public void StatisticsOfAGreyImage() {
			INode src = GraySource(new byte[] { 10, 20 }, new byte[] { 20, 250 }), stat = Add("Imaging.NStatistik8Bit");
			Connect(src, "Gray", stat, "source");
			// Pixels 10, 20, 20, 250: sum 300 over 4 gives the mean 75, and maximum minus minimum
			// gives the spread 240.
			Assert.Equal(4L, Out<long>(stat, "pixelCount"));
			Assert.Equal(10, Out<byte>(stat, "minimum"));
			Assert.Equal(250, Out<byte>(stat, "maximum"));
			Assert.Equal(240, Out<byte>(stat, "spread"));
			Assert.Equal(75, Out<byte>(stat, "meanValue"));
			Assert.Equal(Math.Sqrt((65 * 65 + 2 * 55 * 55 + 175 * 175) / 4.0), Out<double>(stat, "standardDegression"), 6);
			Assert.Equal(new byte[] { 20 }, Out<byte[]>(stat, "modes"));
			// 20 appears twice, and the accumulated histogram at 20 also counts the 10, giving 3.
			Assert.Equal(2, Out<Vector<int>>(stat, "histogram")[20]);
			Assert.Equal(3, Out<Vector<int>>(stat, "akkuHistogram")[20]);
		}

		[Fact]
		public void JpegEncodeThenDecodeKeepsTheSize() {
			INode src = Source(Colours, Colours, Colours), enc = Add("Imaging.Compression.NJpegEncoder"), dec = Add("Imaging.Compression.NJpegDecoder");
			Connect(src, "RGB", enc, "bmp");
			Connect(enc, "data", dec, "data");
			var data = Out<byte[]>(enc, "data");
			// 0xFF 0xD8 is the JPEG start-of-image marker.
			Assert.Equal(new byte[] { 0xFF, 0xD8 }, data.Take(2));
			var rgb = Out<RGBImage>(dec, "bmp");
			// Three rows of the six colours give a 6 by 3 image, and decoding keeps that size.
			Assert.Equal(6, rgb.R.Width);
			Assert.Equal(3, rgb.R.Height);
		}

		[Fact]
		public void PatternNodesMakeTheirPatterns() {
			INode checker = Add("Imaging.Pattern.NPatternChecker"), cone = Add("Imaging.Pattern.NPatternSimple");
			INode key = Add("Imaging.Pattern.NGreyKey"), noise = Add("Imaging.Pattern.NPatternNoise");
			foreach (var n in new[] { checker, cone, key, noise }) {
				Set(n, "width", 4);
				Set(n, "height", 2);
			}
			// The cone is resized to 5 by 5 after the shared 4 by 2, so its middle row has a
			// centre pixel.
			Set(cone, "width", 5);
			Set(cone, "height", 5);
			Set(key, "gamma", 1.0);
			Assert.Equal(new[] { new byte[] { 0, 0, 255, 255 }, new byte[] { 255, 255, 0, 0 } }, Rows(Out<Matrix<byte>>(checker, "pattern")));
			// The middle row rises linearly from the edges to 255 at the centre and falls back.
			Assert.Equal(new byte[] { 0, 127, 255, 127, 0 }, Rows(Out<Matrix<byte>>(cone, "pattern"))[2]);
			// With gamma 1 the key is a linear ramp: x * 255 / 4 truncated gives 0, 63, 127, 191.
			Assert.Equal(new byte[] { 0, 63, 127, 191 }, Rows(Out<Matrix<byte>>(key, "bitmap"))[1]);
			var random = Rows(Out<Matrix<byte>>(noise, "pattern")).SelectMany(r => r);
			// Noise only has to hold more than one distinct level, since its values are random.
			Assert.True(random.Distinct().Count() > 1);
		}

		[Fact]
		public void ImageViewShowsTheImageInItsViewport() {
			INode src = Source(Colours, Colours), view = Add("Imaging.NImageView");
			// The view port control is taken before connecting, as the editor does when the node
			// is added.
			var box = (ZoomPictureBox)view.GetExtensions(typeof(ViewPortExtension)).Cast<ViewPortExtension>().Single().ViewPortControl;
			Connect(src, "ARGB", view, "image");
			Assert.Equal(new Size(6, 2), box.Image.Size);
			// Pixel (1,1) is the second colour of the second row.
			Assert.Equal(Color.FromArgb(Colours[1]), ((Bitmap)box.Image).GetPixel(1, 1));
		}
	}
}
