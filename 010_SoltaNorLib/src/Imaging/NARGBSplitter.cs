/*
 * Splits an incoming image into four byte matrices, one each for alpha, red, green and blue. Each
 * matrix is sent with the input token's state, stream and index. The constructor fixes the port
 * array in A, R, G, B order, and the painting, port layout and Work all rely on that order. Work
 * chooses its branch by the input port's SupportedDataType, and an RGB image gets a synthetic
 * alpha plane.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {
	[StaticNodeInfo(typeof(NARGBSplitter), "GetNodeInfo")]
	public class NARGBSplitter : VisualNode {

		private readonly InPort argbIP;
		/// <summary>
		/// Indices 0–3 are the A, R, G and B outputs, and every loop and index in this class
		/// follows that order.
		/// </summary>
		private readonly OutPort[] colorOPs;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NARGBSplitter_Caption, Resources.Group_Imaging, Resources.NARGBSplitter_Description);
		}

		public NARGBSplitter() : base(true, false) { //Immedate Visualisierung
			//Initialisiere Ports
			argbIP = new InPort(this, "image", new Type[] { typeof(ARGBImage), typeof(RGBImage) });
			colorOPs = new OutPort[4];
			colorOPs[0] = new OutPort(this, "A", typeof(Matrix<byte>));
			colorOPs[1] = new OutPort(this, "R", typeof(Matrix<byte>));
			colorOPs[2] = new OutPort(this, "G", typeof(Matrix<byte>));
			colorOPs[3] = new OutPort(this, "B", typeof(Matrix<byte>));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			//Client-Size Größe setzen
			nVis.ClientWidth = 32;
			nVis.ClientHeight = 40;
			nVis.ShowName = false;

			//Output-Spacing in Pixel angeben
			for (int i = 0; i < colorOPs.Length; i++) {
				// The loop index is also the slot on the bottom edge, so the outputs sit left to
				// right as A, R, G, B.
				colorOPs[i].AttachExtension(new PortVisualization(PortOrientation.BOTTOM, i));
			}
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
			// The area is cut into four equal horizontal bands, drawn top to bottom as alpha
			// (hatched), red, green and blue; a 40-pixel-high area gives 10-pixel bands.
			float cAnteil = area.Height / 4.0f;
			Brush b = new HatchBrush(HatchStyle.Percent50, Color.Black, Color.White);
			g.FillRectangle(b, area.X, area.Y, area.Width, cAnteil);
			b.Dispose();

			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + cAnteil, area.Width, cAnteil), new Color[] { Color.Black, Color.FromArgb(255, 0, 0) });
			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + cAnteil * 2, area.Width, cAnteil), new Color[] { Color.Black, Color.FromArgb(0, 255, 0) });
			ColorTools.DrawGradient(g, new RectangleF(area.X, area.Y + cAnteil * 3, area.Width, cAnteil), new Color[] { Color.Black, Color.FromArgb(0, 0, 255) });
		}

		public override void Work(TokenSet ts) {
			Token token = ts[argbIP];
			TokenState ts2 = token.State;
			Stream tsStream = token.Stream;
			long index = token.Index;

			// A NotSet input makes every output NotSet at the same stream and index, so downstream
			// nodes stay in step.
			if (ts2 == TokenState.NotSet) {
				foreach (OutPort op in colorOPs) {
					op.UpdateTokenNotSet(tsStream, index);
				}
			} else {
				if (token.Value != null) {
					// If SupportedDataType is neither image type, no output is updated in this
					// call.
					if (argbIP.SupportedDataType == typeof(ARGBImage)) {
						/* ARGB */
						ARGBImage argb = token.GetValue<ARGBImage>(null);
						colorOPs[0].UpdateToken(argb.A, ts2, tsStream, index);
						colorOPs[1].UpdateToken(argb.R, ts2, tsStream, index);
						colorOPs[2].UpdateToken(argb.G, ts2, tsStream, index);
						colorOPs[3].UpdateToken(argb.B, ts2, tsStream, index);
					} else if (argbIP.SupportedDataType == typeof(RGBImage)) {
						/* RGB */
						RGBImage rgb = token.GetValue<RGBImage>(null);
						// RGB input has no alpha, so an opaque plane filled with 255 is built,
						// sized from the G plane's width and the R plane's height.
						Matrix<byte> a = new Matrix<byte>(rgb.G.Width, rgb.R.Height, 255);
						a.Fill(255);

						colorOPs[0].UpdateToken(a, ts2, tsStream, index);
						colorOPs[1].UpdateToken(rgb.R, ts2, tsStream, index);
						colorOPs[2].UpdateToken(rgb.G, ts2, tsStream, index);
						colorOPs[3].UpdateToken(rgb.B, ts2, tsStream, index);
					}
				} else { //bei NotSet (NULL)
					foreach (OutPort op in colorOPs) {
						op.UpdateTokenNotSet(tsStream, index);
					}
				}
			}
		}

	}
}
