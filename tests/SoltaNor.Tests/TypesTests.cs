/*
 * Checks the image and numeric types: a bitmap converted to ARGBImage and RGBImage and back,
 * MDOConverter changing a matrix's element type, and neighbourhood statistics of a byte matrix at
 * a corner and at the centre. Each test builds its data inline and compares against values worked
 * out by hand.
 */
using System.Drawing;
using SoltaNor.Types.Base;
using SoltaNor.Types.Converter;
using SoltaNor.Types.Imaging;
using Xunit;

namespace SoltaNor.Tests {
	public class TypesTests {
		[Fact]
		public void BitmapGoesThroughRGBAndARGBImageUnchanged() {
			// At pixel (1, 1) the formula gives alpha 150, red 11, green 20 and blue 199. The
			// planes below are indexed [x, y].
			using (var bmp = new Bitmap(3, 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb)) {
				for (int y = 0; y < 2; y++)
					for (int x = 0; x < 3; x++)
						bmp.SetPixel(x, y, Color.FromArgb(100 + 50 * y, 10 + x, 20 * y, 200 - x * y));

				var argb = new ARGBImage(bmp);
				Assert.Equal(150, argb["A"][1, 1]);
				Assert.Equal(20, argb.G[2, 1]);
				// The cast back keeps alpha, so every pixel must match exactly. An RGBImage keeps
				// colour only, so its pixels come back with alpha 255.
				using (var back = ((RGBImage)argb).ToBitmap())
				using (var rgbBack = new RGBImage(bmp).ToBitmap())
					for (int y = 0; y < 2; y++)
						for (int x = 0; x < 3; x++) {
							Assert.Equal(bmp.GetPixel(x, y), back.GetPixel(x, y));
							Assert.Equal(Color.FromArgb(255, bmp.GetPixel(x, y)), rgbBack.GetPixel(x, y));
						}
			}
		}

		[Fact]
		public void ConverterReadsOneNumericTypeAsAnother() {
			// As the graph node does: the port's element type picks the converter to double.
			IMDO<float> src = new Matrix<float>(new float[,] { { 1.5f, -2f }, { 3f, 1e30f } });
			// The source element type (float) picks the converter's source constant.
			var from = MDOConverter.GetNumericConst(MDOConverter.GetFirstGenericParameter(typeof(IMDO<float>)));
			var dbl = (IMDO<double>)MDOConverter.Convert(from, NumericDataType.Double, src);
			Assert.Equal(2, dbl.GetSize(2));
			Assert.Equal(-2.0, dbl.GetValue(0, 1));
			// Widening the float 1e30f to double is exact, so the maximum equals that same value.
			Assert.Equal(1e30f, NumericTools.Max(dbl));

			// Converting to byte gives 1 for 1.5, 0 for -2 and 255 for 1e30, so every value stays
			// within 0 to 255.
			var bytes = (IMDO<byte>)MDOConverter.Convert(NumericDataType.Double, NumericDataType.Byte, dbl);
			Assert.Equal(new byte[] { 1, 0, 3, 255 },
				new[] { bytes.GetValue(0, 0), bytes.GetValue(0, 1), bytes.GetValue(1, 0), bytes.GetValue(1, 1) });
			// When source and target types match, the same instance is returned unchanged.
			Assert.Same(src, MDOConverter.Convert(from, NumericDataType.Single, src));
		}

		[Fact]
		public void NeighbourhoodOperationsAtAnEdgeAndInside() {
			// [x, y]: rows of x are the first index.
			var m = new Matrix<byte>(new byte[,] { { 9, 1, 4 }, { 2, 8, 3 }, { 7, 5, 6 } });
			// Corner (0, 0) with radius 1 sees only 9, 1, 2, 8.
			Assert.Equal(1, m.Min(1, 0, 0));
			// Sorted, the corner values are 1, 2, 8, 9, so the median is 8, the upper of the two
			// middle values, and the mean is 20 / 4 = 5.
			Assert.Equal(9, m.Max(1, 0, 0));
			Assert.Equal(8, m.Median(1, 0, 0));
			Assert.Equal(5f, m.Mean(1, 0, 0));
			// The centre sees all nine.
			Assert.Equal(1, m.Min(1, 1, 1));
			Assert.Equal(9, m.Max(1, 1, 1));
			// All nine values 1 to 9 give a median of 5 and a mean of 45 / 9 = 5.
			Assert.Equal(5, m.Median(1, 1, 1));
			Assert.Equal(5f, m.Mean(1, 1, 1));
		}
	}
}
