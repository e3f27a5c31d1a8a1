/*
 * Computes a grey-value histogram and summary statistics of a byte matrix and sends each result on
 * its own output. Work counts every pixel into a 256-bin histogram while tracking the minimum and
 * maximum, and stores the histogram in dist. The Build methods then derive the cumulative
 * histogram, the modes, the mean and the higher moments from dist, in that order, because the
 * moments read mean. UpdateOutputs emits the stored fields with the input token's state, stream
 * and index. Results live in fields, so a null matrix with a set token re-sends the last computed
 * values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {
	[StaticNodeInfo(typeof(NStatistik8Bit), "GetNodeInfo")]
	public class NStatistik8Bit : VisualNode {
		private readonly InPort bitmapIP;
		private readonly OutPort
			distOP,
			akkuDistOP,
			akkuDistTransferOP,
			countOP,
			minOP,
			maxOP,
			spanneOP,
			modiOP,
			meanOP,
			stdAbwOP,
			m3OP,
			m4OP,
			entropieOP;
		private Vector<int> dist, akkuDist;
		private Vector<byte> akkuDistTransfer;
		private long count;
		private byte
			min,
			max,
			spanne;
		private byte[] modi;
		private string modiString;
		private byte mean;
		private double
			stdAbw,
			m3,
			m4,
			entropie;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NStatistik8bit_Caption, Resources.Group_Imaging, Resources.NStatistik8bit_Description);
		}

		public NStatistik8Bit() : base(true, false) { //Immedate Visualisierung
			//Initialisiere Ports
			bitmapIP = new InPort(this, "source", new Type[] { typeof(Matrix<byte>) });
			distOP = new OutPort(this, "histogram", typeof(Vector<int>));
			akkuDistOP = new OutPort(this, "akkuHistogram", typeof(Vector<int>));
			akkuDistTransferOP = new OutPort(this, "akkuHistogramTransfer", typeof(Vector<byte>));
			countOP = new OutPort(this, "pixelCount", typeof(long));
			minOP = new OutPort(this, "minimum", typeof(byte));
			maxOP = new OutPort(this, "maximum", typeof(byte));
			spanneOP = new OutPort(this, "spread", typeof(byte));
			meanOP = new OutPort(this, "meanValue", typeof(byte));
			modiOP = new OutPort(this, "modes", typeof(byte[]));
			stdAbwOP = new OutPort(this, "standardDegression", typeof(double));
			m3OP = new OutPort(this, "obliquity", typeof(double));
			m4OP = new OutPort(this, "excess", typeof(double));
			entropieOP = new OutPort(this, "entrophy", typeof(double));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			//Output-Spacing in Pixel angeben
			countOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
			minOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
			maxOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 2));
			spanneOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 3));
			meanOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 4));
			modiOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 5));
			stdAbwOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 6));
			m3OP.AttachExtension(new PortVisualization(PortOrientation.TOP, 7));
			m4OP.AttachExtension(new PortVisualization(PortOrientation.TOP, 8));
			entropieOP.AttachExtension(new PortVisualization(PortOrientation.TOP, 9));
		}

		public override void Work(TokenSet ts) {

			//Bitmap holen
			Token bitmapToken = ts[bitmapIP];
			Matrix<byte> bitmap = bitmapToken.GetValue<Matrix<byte>>(null);

			int w = 0, h = 0;
			if (bitmap != null) {
				w = bitmap.Width;
				h = bitmap.Height;

				//Histogramm des gewählten Bitmaps bilden
				Vector<int> d = new Vector<int>(256, 0); //für Grauwerte 0-255, Bildung des Histogramm
				// Multiplying as long keeps the pixel count from overflowing int for large images.
				count = ((long)w) * ((long)h);  //Pixelanzahl
				// The cast array is indexed [column, row], hence data[j, i] with j running over
				// the width.
				byte[,] data = (byte[,])bitmap;
				int[] dataDist = (int[])d;
				// The start values are the opposite extremes, so the first pixel sets both min and
				// max.
				min = 255;
				max = 0;
				for (int i = 0; i < h; i++)
					for (int j = 0; j < w; j++) {
						byte b = data[j, i];
						dataDist[b]++;
						if (b < min) min = b;
						if (b > max) max = b;
					}
				dist = d;

				//Sonstige Statistik
				spanne = Convert.ToByte(max - min);
				// Takes the count as the int w * h, while the mean and the moments get the long
				// count.
				BuildAkkumHistogramm(w * h);
				BuildModi();
				BuildMeanValue(count);
				BuildForeignProperties(count);
			}

			UpdateOutputs(bitmapToken);
		}

		private void UpdateOutputs(Token t) {
			TokenState s = t.State;
			Stream st = t.Stream;
			long i = t.Index;

			// Every output token copies the input's state, stream and index, so each result stays
			// matched to the input item it came from.
			if (t.State != TokenState.NotSet) {
				distOP.UpdateToken(new Token(dist, s, st, i));
				akkuDistOP.UpdateToken(new Token(akkuDist, s, st, i));
				akkuDistTransferOP.UpdateToken(new Token(akkuDistTransfer, s, st, i));
				countOP.UpdateToken(new Token(count, s, st, i));
				minOP.UpdateToken(new Token(min, s, st, i));
				maxOP.UpdateToken(new Token(max, s, st, i));
				spanneOP.UpdateToken(new Token(spanne, s, st, i));
				meanOP.UpdateToken(new Token(mean, s, st, i));
				modiOP.UpdateToken(new Token(modi, s, st, i));
				stdAbwOP.UpdateToken(new Token(stdAbw, s, st, i));
				m3OP.UpdateToken(new Token(m3, s, st, i));
				m4OP.UpdateToken(new Token(m4, s, st, i));
				entropieOP.UpdateToken(new Token(entropie, s, st, i));
			} else {
				distOP.UpdateTokenNotSet(st, i);
				akkuDistOP.UpdateTokenNotSet(st, i);
				akkuDistTransferOP.UpdateTokenNotSet(st, i);
				countOP.UpdateTokenNotSet(st, i);
				minOP.UpdateTokenNotSet(st, i);
				maxOP.UpdateTokenNotSet(st, i);
				spanneOP.UpdateTokenNotSet(st, i);
				meanOP.UpdateTokenNotSet(st, i);
				modiOP.UpdateTokenNotSet(st, i);
				stdAbwOP.UpdateTokenNotSet(st, i);
				m3OP.UpdateTokenNotSet(st, i);
				m4OP.UpdateTokenNotSet(st, i);
				entropieOP.UpdateTokenNotSet(st, i);
			}
		}

		/// <summary>
		/// Weights each grey value by its share p. stdAbw is the square root of the sum of p·(i−mean)²,
		/// m3 sums the cubes and m4 the fourth powers, all around the truncated byte mean.
		/// </summary>
		private void BuildForeignProperties(long cnt) {
			entropie = 0.0;
			stdAbw = 0.0;
			m3 = 0.0;
			m4 = 0.0;
			for (int i = 0; i < dist.Length; i++) {
				double p = ((double)dist.GetValue(i)) / ((double)cnt);
				// Empty bins are skipped because log(0) is undefined; the natural logarithm gives
				// the entropy in nats.
				if (p > 0.0) entropie -= Math.Log(p) * p;
				stdAbw += Math.Pow((double)(i - mean), 2) * p;
				m3 += Math.Pow((double)(i - mean), 3) * p;
				m4 += Math.Pow((double)(i - mean), 4) * p;
			}
			// m3 and m4 stay raw central moments; they are not divided by powers of stdAbw.
			stdAbw = Math.Sqrt(stdAbw);
		}

		private void BuildMeanValue(long cnt) {
			double m = 0;
			for (int i = 0; i < dist.Length; i++) {
				double p = ((double)dist.GetValue(i)) / ((double)cnt);
				m += (double)i * p;
			}
			// The cast truncates: pixels valued 1 and 2 give m = 1.5 and mean 1.
			mean = (byte)m;
		}

		/// <summary>
		/// Finds the highest bin count, then collects every grey value that reaches it, so ties
		/// give several modes in ascending order. modiString lists at most four of them and appends
		/// ",..." once, from the fifth on: modes 3, 7, 9, 12 and 20 give "3, 7, 9, 12,...".
		/// </summary>
		private void BuildModi() {
			int m = 0;
			for (int i = 0; i < dist.Length; i++) {
				//Maximum bilden
				if (dist.GetValue(i) > m) m = dist.GetValue(i);
			}
			StringBuilder sb = new StringBuilder();
			List<byte> lst = new List<byte>();
			for (int i = 0; i < dist.Length; i++) {  //Modus bilden
				if (m == dist.GetValue(i)) { //Modus
					if (lst.Count < 4) {
						if (lst.Count > 0) sb.Append(", ");
						sb.Append(i.ToString());
					} else if (lst.Count == 4) {
						sb.Append(",...");
					}
					lst.Add((byte)i);
				}
			}
			modi = lst.ToArray();
			modiString = sb.ToString();
		}

		/// <summary>
		/// Builds running sums of dist, so aDist[i] counts the pixels with grey value ≤ i, and
		/// scales them by 255/cnt into a byte table. Example: four pixels, one at 0 and three at
		/// 10, give aDist[0] = 1 and 63.75 rounded to 64, and from 10 upward 4 and 255. With cnt 0,
		/// both vectors stay all zero.
		/// </summary>
		private void BuildAkkumHistogramm(int cnt) {
			Vector<int> aDist = new Vector<int>(256, 0);
			Vector<byte> aDistTransfer = new Vector<byte>(256, 0);

			if (cnt != 0) {
				int lv = 0;
				float m = 255.0f / ((float)cnt);  //Faktor für normalisierte Ausgabe des akkumulierten Histogramm
				for (int i = 0; i < dist.Length; i++) {
					lv = lv + dist.GetValue(i);  //Summiert von oben nach untern (0 ..n)
					aDist[i] = lv;
					aDistTransfer[i] = Convert.ToByte(m * lv);
				}
			}

			akkuDist = aDist;
			akkuDistTransfer = aDistTransfer;
		}

	}
}
