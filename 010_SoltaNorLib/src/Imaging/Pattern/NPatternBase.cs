/*
 * Base for nodes that fill a byte matrix with a generated pattern. The sealed Work reads width and
 * height (256 each by default) and reallocates the matrix only when either value changes. When
 * both are positive, it calls the subclass's PatternWork to fill the matrix. It refreshes a 64 by
 * 64 preview when the node is visualised, and then sends the same matrix instance out on the
 * pattern port. Subclasses write into this reused matrix in place, and earlier contents remain
 * wherever they are not overwritten.
 */
using System.Drawing;
using System.Drawing.Imaging;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;


namespace SoltaNor.Lib.Imaging.Pattern
{
	public abstract class NPatternBase : VisualNode
	{
		#region static

		private const int WIDTH_DEF = 256;
		private const int HEIGHT_DEF = 256;

		#endregion


		#region ports/prop

		private readonly InPort widthIP;
		private readonly InPort heightIP;
		private readonly OutPort resOP;

		private Matrix<byte> pattern;
		private Bitmap preview;

		private int width;
		private int height;

		#endregion


		#region init

		protected NPatternBase()
			: base(true, false)
		{
			widthIP = new InPort(this, "width", new[] { typeof(int) });
			heightIP = new InPort(this, "height", new[] { typeof(int) });
			resOP = new OutPort(this, "pattern", typeof(Matrix<byte>));

			AttachExtension(new InPortPersistenceExt());
		}

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			widthIP.UpdateToken(new Token(WIDTH_DEF));
			heightIP.UpdateToken(new Token(HEIGHT_DEF));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			nVis.ClientHeight = 64;
			nVis.ClientWidth = 64;

			widthIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
			heightIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
			preview = new Bitmap(64, 64, PixelFormat.Format8bppIndexed);
		}

		#endregion


		#region work

		public sealed override void Work(TokenSet ts)
		{
			Token tm;
			int w, h;

			tm = ts[widthIP];
			w = tm.GetValue(WIDTH_DEF);

			h = ts[heightIP].GetValue(HEIGHT_DEF);

			// Keeping the stored size lets the matrix survive between runs; width and height start
			// at 0, so the first run with a nonzero size allocates.
			if (w != width || h != height)
			{
				width = w;
				height = h;
				pattern = new Matrix<byte>(w, h, 0);
			}

			if (width > 0 && height > 0)
			{
				PatternWork(ts, pattern);
			}

			if (NodeVisualization != null)
			{
				UpdatePreview();
			}

			// State, stream and index come from the whole token set (its minimum state), not from
			// a single port.
			resOP.UpdateToken(pattern, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
		}

		protected abstract void PatternWork(TokenSet ts, Matrix<byte> result);

		private void UpdatePreview()
		{
			if (width > 0 && height > 0)
			{
				// Nearest-neighbour downsampling: with width 256, wx is 4, so preview column 10
				// samples original column 40; with width 32, wx is 0.5 and columns repeat.
				float wx = width / 64f;
				float hx = height / 64f;
				byte[,] original = (byte[,])pattern;
				Matrix<byte> temp;

				temp = new Matrix<byte>(64, 64, 0);
				byte[,] i = (byte[,])temp;
				for (int y = 0; y < 64; y++)
				{
					for (int x = 0; x < 64; x++)
					{
						i[x, y] = original[(int)(x * wx), (int)(y * hx)];
					}
				}
				preview = ColorTools.BitmapFromMatrix(temp);
			}
			else
			{
				preview = null;
			}

			SaveRepaintCustomArea();
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{
			if (preview != null)
			{
				g.DrawImage(preview, area);
			}
			else
			{
				g.FillRectangle(Brushes.Black, area);
			}
		}

		#endregion
	}
}
