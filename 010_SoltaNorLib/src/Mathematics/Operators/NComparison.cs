/*
 * A node that compares inputs a and b and sends a bool, chosen by a CompareMode read from the mode
 * port, which defaults to NotEqual. Work reads b as the runtime type of a before calling
 * CompareTo, so both sides share one type. If the token set contains a NotSet token, or a or b is
 * null, the result is a NotSet token carrying the set's stream and index. The last mode seen is
 * cached, and the node face, which shows the mode as a symbol, is repainted only when the mode
 * changes.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using System.Windows.Forms;
using System.Drawing;

namespace SoltaNor.Lib.Mathematics.Operators {
	[ResourceNodeInfo("Math_Ops")]
	public class NComparison : VisualNode {
		readonly InPort iPa;
		readonly InPort iPb;
		readonly InPort iPmode;
		readonly OutPort oPres;

		/// <summary>
		/// Mode shown on the node face; it starts as NotEqual to match the port default, so the
		/// first Work with that default causes no repaint.
		/// </summary>
		CompareMode lastMode;

		public NComparison()
			: base(true, false) {
			// a and b share this group of accepted types.
			var igrp = new InPortDataTypeGroup(typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(IComparable));
			iPa = new InPort(this, "a", igrp);
			iPb = new InPort(this, "b", igrp);
			iPmode = new InPort(this, "mode", typeof(CompareMode));
			oPres = new OutPort(this, "result", typeof(bool));

			AttachExtension(new InPortPersistenceExt());

			lastMode = CompareMode.NotEqual;
		}

		public override void OnInitPortDefaults() {
			base.OnInitPortDefaults();
			iPmode.UpdateToken(new Token(CompareMode.NotEqual));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			base.InitVisualization(nVis);
			nVis.ShowName = false;
			nVis.ClientHeight = 18;
			nVis.ClientWidth = 18;

			// mode visuals
			iPmode.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
		}

		public override void Work(TokenSet ts) {
			// This state is copied into the result token, so the output carries the weakest state
			// among the inputs.
			var minstate = ts.MinTokenState;

			// redraw?
			var modeinput = ts[iPmode];
			// Without a mode value, NotEqual is used.
			CompareMode nmode = modeinput.GetValue(CompareMode.NotEqual);
			if (nmode != lastMode) {
				lastMode = nmode;
				SaveRepaintCustomArea();
			}

			var nvala = ts[iPa].GetValue<IComparable>(null);
			var input = ts[iPb];

			if (minstate != TokenState.NotSet && nvala != null && input.Value != null) {

				int n;
				// b is converted to a's type because a boxed primitive's CompareTo(object) throws
				// for an argument of another type; e.g. a = 3 as int with b read as int 7 gives n
				// < 0, so Less yields true.
				if (nvala is bool) n = nvala.CompareTo(input.GetValue(false));
				else if (nvala is byte) n = nvala.CompareTo(input.GetValue<byte>(0));
				else if (nvala is short) n = nvala.CompareTo(input.GetValue<short>(0));
				else if (nvala is int) n = nvala.CompareTo(input.GetValue<int>(0));
				else if (nvala is long) n = nvala.CompareTo(input.GetValue<long>(0));
				else if (nvala is float) n = nvala.CompareTo(input.GetValue<float>(0));
				else if (nvala is double) n = nvala.CompareTo(input.GetValue<double>(0));
				else if (nvala is decimal) n = nvala.CompareTo(input.GetValue<decimal>(0));
				else if (nvala is string) n = nvala.CompareTo(input.GetValue<string>(""));
				else n = nvala.CompareTo(input.Value);

				// Stays false for any mode outside the six cases.
				bool cresult = false;
				switch (nmode) {
					case CompareMode.Less: cresult = n < 0; break;
					case CompareMode.LessEqual: cresult = n <= 0; break;
					case CompareMode.Equal: cresult = n == 0; break;
					case CompareMode.GreaterEqual: cresult = n >= 0; break;
					case CompareMode.Greater: cresult = n > 0; break;
					case CompareMode.NotEqual: cresult = n != 0; break;
				}

				// write results
				oPres.UpdateToken(new Token(cresult, minstate, ts.StreamOfSet, ts.IndexOfSet));
			}
			else {
				oPres.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
			}
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
			// "|" is drawn for any mode without a symbol.
			string mstr = "|";

			switch (lastMode) {
				case CompareMode.Less: mstr = "<"; break;
				case CompareMode.LessEqual: mstr = "≤"; break;
				case CompareMode.Equal: mstr = "="; break;
				case CompareMode.GreaterEqual: mstr = "≥"; break;
				case CompareMode.Greater: mstr = ">"; break;
				case CompareMode.NotEqual: mstr = "≠"; break;
			}

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			// A 13-point font in the theme's font family, centered in the area and disposed after
			// drawing.
			using (Font f = new Font(pp.GetFont(ThemeFont.Normal).FontFamily, 13)) {
				g.DrawString(mstr, f, pp.GetBrush(ThemeColor.Text), area, sf);
			}
		}
	}
}
