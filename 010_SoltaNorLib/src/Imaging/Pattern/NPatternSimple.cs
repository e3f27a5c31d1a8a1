/*
 * Draws one of six radial or pyramid-shaped grey gradients into the base pattern matrix, chosen by
 * the typ port and optionally inverted. The three cone builders scale each pixel's distance from
 * the centre to 0–255. The square and full pyramids share one rectangle-based builder, which sets
 * everything outside its rectangle to the background value.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;


namespace SoltaNor.Lib.Imaging.Pattern
{
	[StaticNodeInfo(typeof(NPatternSimple), "GetNodeInfo")]
	public class NPatternSimple : NPatternBase
	{
		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NPatternSimple_Caption,
				Properties.Resources.Group_Imaging_Pattern,
				Properties.Resources.NPatternSimple_Description);
		}

		private const SimplePatternTyp PTYP_DEF = SimplePatternTyp.CircleCone1;
		private const bool INVERT_DEF = false;

		private readonly InPort pTypIP;
		private readonly InPort invertIP;

		public NPatternSimple()
		{
			pTypIP = new InPort(this, "typ", new[] {typeof (SimplePatternTyp)});
			invertIP = new InPort(this, "invert", new[] {typeof (bool)});
		}

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			pTypIP.UpdateToken(new Token(PTYP_DEF));
			invertIP.UpdateToken(new Token(INVERT_DEF));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			pTypIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
			invertIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 4));
		}

		protected override void PatternWork(TokenSet ts, Matrix<byte> pattern)
		{
			Token t;
			SimplePatternTyp pTyp;
			bool invert;

			t = ts[pTypIP];
			pTyp = t.GetValue(PTYP_DEF);

			invert = ts[invertIP].GetValue(INVERT_DEF);

			int width = pattern.Width;
			int height = pattern.Height;
			byte[,] data = (byte[,])pattern;

			switch (pTyp)
			{
				case SimplePatternTyp.CircleCone1:
					BuildCircleCone1(data, width, height, invert);
					break;
				case SimplePatternTyp.CircleCone2:
					BuildCircleCone2(data, width, height, invert);
					break;
				case SimplePatternTyp.Cone:
					BuildCone(data, width, height, invert);
					break;
				case SimplePatternTyp.SquarePyramid1:
					BuildSquarePyramid1(data, width, height, invert);
					break;
				case SimplePatternTyp.SquarePyramid2:
					BuildSquarePyramid2(data, width, height, invert);
					break;
				case SimplePatternTyp.Pyramid:
					BuildPyramid(data, width, height, invert);
					break;
				// Any SimplePatternTyp value not listed above throws.
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Distance from the centre is divided by the smaller half-size. With 256 by 128 (cx 128,
		/// cy 64), a pixel 32 below the centre gives 127.5, stored as 127 when not inverted. The
		/// falloff reaches 0 at the nearer edges, and without invert the centre is 255.
		/// </summary>
		private void BuildCircleCone1(byte[,] data, int w, int h, bool invert)
		{
			var cx = w / 2;
			var cy = h / 2;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					var val = (Math.Sqrt(Math.Pow(cx - x, 2) + Math.Pow(cy - y, 2)) / Math.Min(cx, cy)) * 255d;
					if (val < 0) val = 0;
					if (val > 255) val = 255;
					data[x, y] = (byte)(invert ? val : 255 - val);
				}
			}
		}

		/// <summary>
		/// Normalised by the larger half-size instead, so the falloff reaches 0 at the farther
		/// edges and the nearer edges clip it.
		/// </summary>
		private void BuildCircleCone2(byte[,] data, int w, int h, bool invert)
		{
			var cx = w / 2;
			var cy = h / 2;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					var val = (Math.Sqrt(Math.Pow(cx - x, 2) + Math.Pow(cy - y, 2)) / Math.Max(cx, cy)) * 255d;
					if (val < 0) val = 0;
					if (val > 255) val = 255;
					data[x, y] = (byte)(invert ? val : 255 - val);
				}
			}
		}

		private void BuildCone(byte[,] data, int w, int h, bool invert)
		{
			var cx = w / 2;
			var cy = h / 2;
			// Vertical distance is stretched by w/h, so the falloff forms an ellipse that touches
			// all four edges. With 256 by 128, the top-centre pixel gives 64 times 2 over 128,
			// which is 1, so it stores 0.
			var wh = w/(double)h;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					var val = (Math.Sqrt(Math.Pow(cx - x, 2) + Math.Pow((cy - y)*wh, 2)) / cx) * 255d;
					if (val < 0) val = 0;
					if (val > 255) val = 255;
					data[x, y] = (byte)(invert ? val : 255 - val);
				}
			}
		}

		/// <summary>
		/// The pyramid sits in a centred square whose side is the smaller dimension; 256 by 128
		/// gives x0 64 and x1 192.
		/// </summary>
		private void BuildSquarePyramid1(byte[,] data, int w, int h, bool invert)
		{
			if (w >= h)
			{
				BuildPyramid(data, w, h, invert, (w - h) / 2, 0, w - (w - h) / 2, h);
			}
			else
			{
				BuildPyramid(data, w, h, invert, 0, (h - w) / 2, w, h - (h - w) / 2);
			}
		}

		/// <summary>
		/// The square's side is the larger dimension and extends past the image; 256 by 128 gives
		/// y0 -64 and y1 192, so only the middle band is drawn.
		/// </summary>
		private void BuildSquarePyramid2(byte[,] data, int w, int h, bool invert)
		{
			if (w >= h)
			{
				BuildPyramid(data, w, h, invert, 0, (h - w) / 2, w, h - (h - w) / 2);
			}
			else
			{
				BuildPyramid(data, w, h, invert, (w - h) / 2, 0, w - (w - h) / 2, h);
			}
		}

		private void BuildPyramid(byte[,] data, int w, int h, bool invert)
		{
			BuildPyramid(data, w, h, invert, 0, 0, w, h);
		}

		/// <summary>
		/// Pixels outside [x0, x1) by [y0, y1) get the background: 0, or 255 when inverted. Inside,
		/// nx and ny are normalised to 0..1, and four diagonal triangles rise linearly from 0 at
		/// the nearest rectangle edge to 255 at the centre.
		/// </summary>
		private void BuildPyramid(byte[,] data, int w, int h, bool invert, int x0, int y0, int x1, int y1)
		{
			var wx = x1 - x0;
			var wy = y1 - y0;
			var wxi = 1d/wx;
			var wyi = 1d/wy;
			var rnd = new Random();
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					if (y < y0 || y >= y1 || x < x0 || x >= x1)
					{
						data[x, y] = (byte)(invert ? 255 : 0);
						continue;
					}

					var val = rnd.NextDouble()*255;
					var nx = (x - x0)*wxi;
					var ny = (y - y0)*wyi;

					//Top
					if (nx >= ny && nx + ny <= 1)
					{
						// In the top triangle the nearest edge is y0, so the value follows ny: ny
						// 0.1 gives 51.
						val = ny*510; //*2*255/2
					}
					else if (nx >= 1 - ny && nx + (1 - ny) <= 1)
					{
						val = (1 - ny)*510;
					}
						//Left
					else if (ny >= nx && nx + ny <= 1)
					{
						val = nx*510;
					}
					else if (ny >= 1 - nx && 1 - nx + ny <= 1)
					{
						val = (1 - nx)*510;
					}
					data[x, y] = (byte)(invert ? 255d - val : val);
				}
			}
		}
	}
}
