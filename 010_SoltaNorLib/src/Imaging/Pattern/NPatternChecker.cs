/*
 * Fills the base pattern matrix with a hard checkerboard of xN by yN cells. With blur set, it
 * writes a smooth product of sines with the same period instead.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;

using System;


namespace SoltaNor.Lib.Imaging.Pattern
{
	[StaticNodeInfo(typeof(NPatternChecker), "GetNodeInfo")]
	public class NPatternChecker : NPatternBase
	{
		#region static

		private const float XN_DEF = 2f;
		private const float YN_DEF = 2f;
		private const bool BLUR_DEF = false;

		public static NodeInfoAttribute GetNodeInfo()
		{
			return new NodeInfoAttribute(
				Properties.Resources.NPatternChess_Caption,
				Properties.Resources.Group_Imaging_Pattern,
				Properties.Resources.NPatternChess_Description);
		}

		#endregion


		#region port/prop

		private readonly InPort xnIP;
		private readonly InPort ynIP;
		private readonly InPort blurIP;

		#endregion


		#region init

		public NPatternChecker()
		{
			xnIP = new InPort(this, "xN", new[] { typeof(float) });
			ynIP = new InPort(this, "yN", new[] { typeof(float) });
			blurIP = new InPort(this, "blur", new[] { typeof(bool) });
		}

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();

			xnIP.UpdateToken(new Token(XN_DEF));
			ynIP.UpdateToken(new Token(YN_DEF));
			blurIP.UpdateToken(new Token(BLUR_DEF));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);

			xnIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
			ynIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 4));
			blurIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 5));
		}

		#endregion


		#region work

		protected override void PatternWork(TokenSet ts, Matrix<byte> pattern)
		{
			float xn, yn;
			Token t;
			bool blur;

			t = ts[xnIP];
			xn = t.GetValue(XN_DEF);

			Token t2 = ts[ynIP];
			yn = t2.GetValue(YN_DEF);

			blur = ts[blurIP].GetValue(BLUR_DEF);

			// Cell size in pixels: width 256 with xN 2 gives a wx of 128. Because xN and yN are
			// floats, fractional counts leave a partial cell at the edge.
			float wx = ((float)pattern.Width) / xn;
			float wy = ((float)pattern.Height) / yn;
			byte[,] data = (byte[,])pattern;

			for (int y = 0; y < pattern.Height; y++)
			{
				for (int x = 0; x < pattern.Width; x++)
				{
					if (blur)
					{
						// The sine product, scaled by 127 and offset by 127, spans 0 to 254. Each
						// sine covers half a period per cell, so neighbouring cells take opposite
						// signs.
						double color = Math.Sin(x / wx * Math.PI) * Math.Sin(y / wy * Math.PI) * 127 + 127;
						data[x, y] = (byte)color;
					}
					else
					{
						// Parity per axis: x 130 with wx 128 falls in cell 1, which is odd, so
						// chessX is false. XOR makes a pixel 255 only when its x and y parities
						// differ.
						bool chessX = ((int)(x / wx) % 2 == 0);
						bool chessY = ((int)(y / wy) % 2 == 0);
						data[x, y] = (chessX ^ chessY) ? (byte)255 : (byte)0;
					}
				}
			}

		}

		#endregion
	}

}
