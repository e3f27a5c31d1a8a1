/*
 * Two nodes build an Emgu colour value, Bgr or Bgra, from per-channel double inputs. Each node
 * also paints a swatch of that colour in its custom area. Work emits the colour token and then
 * feeds the same channels to UpdateCurrentColor. That method clamps the channels for display and
 * repaints only when the swatch colour actually changes. A NotSet input state yields a NotSet
 * output and a black swatch. The alpha node draws a checkerboard behind a translucent swatch.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Emgu.CV;
using System.Drawing;

namespace SoltaNor.Lib.OpenCV
{
	/// <summary>
	/// Erzeugt eine BGR-Farbe.
	/// </summary>
	[NodeInfo("cvColor_BGR", "OpenCV", 
		"Erzeugt eine BGR-Farbe.")]
	public class NcvColorBgr : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvColorBgr()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		/// <summary>
		/// The defaults form pure blue in BGR order: B = 255, G = 0, R = 0.
		/// </summary>
		private const double B_DEF = 255;
		private const double G_DEF = 0;
		private const double R_DEF = 0;

		#endregion Static stuff

		#region Private Fields

		private readonly InPort bIP;
		private readonly InPort gIP;
		private readonly InPort rIP;
		private readonly OutPort colorOP;
		private Color currentColor;

		#endregion Private Fields

		public NcvColorBgr()
			: base(true, false)
		{
			// Color.FromArgb takes (r, g, b), so this starts the swatch as blue, matching the port
			// defaults B = 255, G = 0, R = 0.
			currentColor = Color.FromArgb(0, 0, 255);

			bIP = new InPort(this, "B",
				typeof(double));
			gIP = new InPort(this, "G",
				typeof(double));
			rIP = new InPort(this, "R",
				typeof(double));
			colorOP = new OutPort(this, "color",
				typeof(Bgr));

			AttachExtension(new InPortPersistenceExt());
		}

		#region Extensions

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			// The defaults are seeded as Valid tokens, so the node emits blue before anything is
			// connected.
			bIP.UpdateToken(new Token(B_DEF, TokenState.Valid));
			gIP.UpdateToken(new Token(G_DEF, TokenState.Valid));
			rIP.UpdateToken(new Token(R_DEF, TokenState.Valid));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			// The node is a small swatch without a title, 16 wide and 30 high, with one right-edge
			// port row per channel.
			nVis.ShowName = false;
			nVis.ClientWidth = 16f;
			nVis.ClientHeight = 30f;

			bIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 0));
			gIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 1));
			rIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 2));
		}

		protected override void PaintCustomArea(Graphics g,
			RectangleF area, IPaintProperties pp)
		{
			g.FillRectangle(new SolidBrush(currentColor),
			  area);
		}

		#endregion Extensions

		#region Work

		public override void Work(TokenSet ts)
		{
			// The lowest state among all inputs decides the output state; if any input is NotSet,
			// no colour is emitted.
			TokenState tokenState = ts.MinTokenState;
			double b;
			double g;
			double r;

			b = ts[bIP].GetValue(B_DEF);
			g = ts[gIP].GetValue(G_DEF);
			r = ts[rIP].GetValue(R_DEF);

			if (tokenState != TokenState.NotSet)
			{
				// The emitted Bgr keeps the raw, unclamped channel values. Only the swatch below
				// is clamped to 0..255.
				colorOP.UpdateToken(new Bgr(b, g, r),
					tokenState, ts.StreamOfSet, ts.IndexOfSet);
				UpdateCurrentColor(b, g, r);
			}
			else
			{
				colorOP.UpdateTokenNotSet(
					ts.StreamOfSet, ts.IndexOfSet);
				UpdateCurrentColor(Color.Black);
			}

		}

		/// <summary>
		/// Clamps each channel to 0..255 for the swatch, then truncates it to int. For example, b =
		/// 300, g = -5, r = 12.7 gives Color.FromArgb(12, 0, 255).
		/// </summary>
		private void UpdateCurrentColor(double b, double g, double r)
		{
			if (b < 0) { b = 0; }
			if (b > 255) { b = 255; }
			if (g < 0) { g = 0; }
			if (g > 255) { g = 255; }
			if (r < 0) { r = 0; }
			if (r > 255) { r = 255; }

			UpdateCurrentColor(
				Color.FromArgb((int)r, (int)g, (int)b));

		}

		private void UpdateCurrentColor(Color newColor)
		{
			// Skipping equal colours avoids a repaint on every Work call when the inputs do not
			// change.
			if (!newColor.Equals(currentColor))
			{
				currentColor = newColor;

				SaveRepaintCustomArea();
			}

		}

		#endregion Work

	}

	/// <summary>
	/// Erzeugt eine BGRA-Farbe.
	/// </summary>
	[NodeInfo("cvColor_BGRA", "OpenCV",
		"Erzeugt eine BGRA-Farbe.")]
	public class NcvColorBgra : VisualNode
	{
		/// <summary>
		/// Use this to load the ImageConverter class in prior to using Emgu.CV.Bitmap or Emgu.CV.Image
		/// </summary>
		static NcvColorBgra()
		{
			ImageConverter.Initialize();
		}

		#region Static stuff

		private const double B_DEF = 255;
		private const double G_DEF = 0;
		private const double R_DEF = 0;
		private const double A_DEF = 255;

		#endregion Static stuff

		#region Private Fields

		private readonly InPort bIP;
		private readonly InPort gIP;
		private readonly InPort rIP;
		private readonly InPort aIP;
		private readonly OutPort colorOP;
		private Color currentColor;

		#endregion Private Fields

		public NcvColorBgra()
			: base(true, false)
		{
			// The swatch starts as opaque blue in (a, r, g, b) order, matching the four port
			// defaults.
			currentColor = Color.FromArgb(255, 0, 0, 255);

			bIP = new InPort(this, "B",
				typeof(double));
			gIP = new InPort(this, "G",
				typeof(double));
			rIP = new InPort(this, "R",
				typeof(double));
			aIP = new InPort(this, "A",
				typeof(double));
			colorOP = new OutPort(this, "color",
				typeof(Bgra));

			AttachExtension(new InPortPersistenceExt());
		}

		#region Extensions

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			bIP.UpdateToken(new Token(B_DEF, TokenState.Valid));
			gIP.UpdateToken(new Token(G_DEF, TokenState.Valid));
			rIP.UpdateToken(new Token(R_DEF, TokenState.Valid));
			aIP.UpdateToken(new Token(A_DEF, TokenState.Valid));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			nVis.ShowName = false;
			nVis.ClientWidth = 16f;
			// The node is taller than the BGR node to hold the fourth port row, for A.
			nVis.ClientHeight = 40f;

			bIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 0));
			gIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 1));
			rIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 2));

			aIP.AttachExtension(
			  new PortVisualization(PortOrientation.RIGHT, 3));
		}

		protected override void PaintCustomArea(Graphics g,
			RectangleF area, IPaintProperties pp)
		{
			// Only a translucent colour needs a backdrop. Dark gray with light-gray top-left and
			// bottom-right quadrants forms a checkerboard, and the colour is painted over it.
			if (currentColor.A != 255)
			{
				g.FillRectangle(Brushes.DarkGray,
				  area);

				g.FillRectangle(Brushes.LightGray,
				  new RectangleF(
					area.X, area.Y,
					area.Width / 2, area.Height / 2));

				g.FillRectangle(Brushes.LightGray,
				  new RectangleF(
					area.X + area.Width / 2, area.Y + area.Height / 2,
					area.Width / 2, area.Height / 2));
			}

			g.FillRectangle(new SolidBrush(currentColor),
			  area);

		}

		#endregion Extensions

		#region Work

		public override void Work(TokenSet ts)
		{
			TokenState tokenState = ts.MinTokenState;
			double b;
			double g;
			double r;
			double a;

			b = ts[bIP].GetValue(B_DEF);
			g = ts[gIP].GetValue(G_DEF);
			r = ts[rIP].GetValue(R_DEF);
			a = ts[aIP].GetValue(A_DEF);

			if (tokenState != TokenState.NotSet)
			{
				// As with the BGR node, the emitted Bgra keeps unclamped values, including the
				// alpha.
				colorOP.UpdateToken(new Bgra(b, g, r, a),
					tokenState, ts.StreamOfSet, ts.IndexOfSet);
				UpdateCurrentColor(b, g, r, a);
			}
			else
			{
				colorOP.UpdateTokenNotSet(
					ts.StreamOfSet, ts.IndexOfSet);
				UpdateCurrentColor(Color.Black);
			}

		}

		/// <summary>
		/// Clamps all four channels, alpha included, to 0..255 before truncating. For example, a =
		/// 128.9 gives alpha 128, a half-transparent swatch over the checkerboard.
		/// </summary>
		private void UpdateCurrentColor(double b, double g, double r, double a)
		{
			if (b < 0) { b = 0; }
			if (b > 255) { b = 255; }
			if (g < 0) { g = 0; }
			if (g > 255) { g = 255; }
			if (r < 0) { r = 0; }
			if (r > 255) { r = 255; }
			if (a < 0) { a = 0; }
			if (a > 255) { a = 255; }


			UpdateCurrentColor(
				Color.FromArgb((int)a, (int)r, (int)g, (int)b));

		}

		private void UpdateCurrentColor(Color newColor)
		{
			if (!newColor.Equals(currentColor))
			{
				currentColor = newColor;

				SaveRepaintCustomArea();
			}

		}

		#endregion Work

	}


}
