/*
 * Splits a colour image into alpha, hue, saturation and brightness planes, each a Matrix<byte> of
 * the input's size on its own output port. Work reads the input as RGBImage and runs Transform,
 * which converts each pixel through HSBColor.FromColor. It emits the three computed planes and
 * then the alpha plane: an ARGBImage passes its own A plane through, and other inputs get a plane
 * filled with 255. A not-set or null input marks all four outputs not set. PaintCustomArea draws a
 * four-band legend in port order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;


namespace SoltaNor.Lib.Imaging
{
	[StaticNodeInfo(typeof(NRGB2HSB), "GetNodeInfo")]
	public class NRGB2HSB : VisualNode
	{
		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NRGB2HSB_Caption,
				Properties.Resources.Group_Imaging,
				Properties.Resources.NRGB2HSB_Description);
		}

		private readonly InPort rgbIP;
		/// <summary>
		/// Indices 0 to 3 are A, H, S and B; the index also sets each port's position along the
		/// bottom edge in InitVisualization.
		/// </summary>
		private readonly OutPort[] colorOPs;

		public NRGB2HSB()
			: base(true, false)
		{
			rgbIP = new InPort(this, "rgb", new[] { typeof(ARGBImage), typeof(RGBImage) });

			colorOPs = new OutPort[4];
			colorOPs[0] = new OutPort(this, "A", typeof(Matrix<byte>));
			colorOPs[1] = new OutPort(this, "H", typeof(Matrix<byte>));
			colorOPs[2] = new OutPort(this, "S", typeof(Matrix<byte>));
			colorOPs[3] = new OutPort(this, "B", typeof(Matrix<byte>));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			nVis.ClientWidth = 32;
			nVis.ClientHeight = 40f;
			nVis.ShowName = false;

			for (int n = 0; n < colorOPs.Length; n++)
			{
				colorOPs[n].AttachExtension(new PortVisualization(PortOrientation.BOTTOM, n));
			}
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{
			// Each band takes a quarter of the area's height; the first is a hatch pattern
			// standing for alpha.
			float y = area.Height / 4;

			Brush b = new HatchBrush(HatchStyle.Percent50, Color.Black, Color.White);
			g.FillRectangle(b, area.X, area.Y, area.Width, y);
			b.Dispose();

			// The hue band cycles red, yellow, green, cyan, blue, magenta and back to red.
			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + y * 1, area.Width, y), new[]
				{ Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 0), Color.FromArgb(0, 255, 0),
				  Color.FromArgb(0, 255, 255), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 0) });

			// The saturation band runs from grey to pure red; the brightness band below it runs
			// from black to white.
			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + y * 2, area.Width, y), new[]
				{ Color.FromArgb(127, 127, 127), Color.FromArgb(255, 0, 0) });

			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + y * 3, area.Width, y), new[]
				{ Color.Black, Color.White });
		}

		public override void Work(TokenSet ts)
		{
			Token tm = ts[rgbIP];

			var state = tm.State;
			var ss = tm.Stream;
			var si = tm.Index;

			if (state == TokenState.NotSet || tm.Value == null)
			{
				foreach (var op in colorOPs)
				{
					op.UpdateTokenNotSet(ss, si);
				}

				return;
			}

			var rgb = tm.GetValue<RGBImage>(null);

			// Size comes from the R plane alone; Transform indexes G and B within the same bounds.
			int width = rgb.R.Width;
			int height = rgb.R.Height;
			
			Matrix<byte> hue = new Matrix<byte>(width, height, 0);
			Matrix<byte> sat = new Matrix<byte>(width, height, 0);
			Matrix<byte> bri = new Matrix<byte>(width, height, 0);

			Transform(rgb, hue, sat, bri);

			colorOPs[1].UpdateToken(hue, state, ss, si);
			colorOPs[2].UpdateToken(sat, state, ss, si);
			colorOPs[3].UpdateToken(bri, state, ss, si);

			if (rgb is ARGBImage)
			{
				colorOPs[0].UpdateToken(((ARGBImage)rgb).A, state, ss, si);
			}
			else
			{
				Matrix<byte> alpha = new Matrix<byte>(width, height, 255);
				alpha.Fill(255);

				colorOPs[0].UpdateToken(alpha, state, ss, si);
			}
		}

		/// <summary>
		/// Matrices are indexed [x, y], with x along the width. Loop bounds come from h, so every
		/// other plane must be at least as large. Each HSBColor component is truncated to byte by
		/// its cast.
		/// </summary>
		static void Transform(RGBImage rgb, Matrix<byte> h, Matrix<byte> s, Matrix<byte> b)
		{
			int w = h.Width;
			int x, y;

			byte[,] r = (byte[,])rgb.R;
			byte[,] g = (byte[,])rgb.G;
			byte[,] bl = (byte[,])rgb.B;
			byte[,] hue = (byte[,])h;
			byte[,] sat = (byte[,])s;
			byte[,] bri = (byte[,])b;

			for (y = 0; y < h.Height; y++)
			{
				for (x = 0; x < w; x++)
				{
					var color = AltaRix.UI.HSBColor.FromColor(Color.FromArgb(r[x, y], g[x, y], bl[x, y]));
					hue[x, y] = (byte)(color.H);
					sat[x, y] = (byte)(color.S);
					bri[x, y] = (byte)(color.B);
				}
			}
		}
	}
}
