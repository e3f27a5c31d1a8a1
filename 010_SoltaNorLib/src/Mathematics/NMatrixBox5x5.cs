/*
 * A node that holds a 5x5 float matrix edited by the user and sends it on its "matrix" output. The
 * same Matrix instance goes into the token at construction and in each Work. The control panel
 * lays out a 5x5 NumericUpDown grid whose handlers, like OnRestore, write through the float[,]
 * obtained by casting the matrix. Reads for the editors, storing and painting go through the
 * matrix indexer. The panel's button repaints and activates the node, and elements persist under
 * "x,y" keys.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using System.Windows.Forms;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Persistence;
using SoltaNor.Model;
using SoltaNor.Lib.Properties;
using System.Globalization;

namespace SoltaNor.Lib.Mathematics {
	[StaticNodeInfo(typeof(NMatrixBox5x5), "GetNodeInfo")]
	public class NMatrixBox5x5 : VisualNode {
		readonly OutPort matrixOP;

		/// <summary>
		/// Created once and placed in every output token; indexed [x, y], with x as the column on
		/// screen.
		/// </summary>
		readonly Matrix<float> matrix;

		NumericUpDown[,] nums;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NMatrixBox5x5_Caption, Resources.Group_Math, Resources.NMatrixBox5x5_Description);
		}

		public NMatrixBox5x5()
			: base(true, true) {
			matrixOP = new OutPort(this, "matrix", typeof(Matrix<float>));

			matrix = new Matrix<float>(5, 5, 0.0f);
			matrixOP.UpdateToken(new Token(matrix));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			nVis.ClientWidth = 160;
			nVis.ClientHeight = 80;
			nVis.ShowName = false;

			matrixOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
		}

		protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt) {
			var pnl = new Panel();
			pnl.Dock = DockStyle.Fill;
			pnl.SuspendLayout();

			nums = new NumericUpDown[5, 5];

			var l = new Label();
			l.Left = 0;
			l.Top = 4;
			l.Text = "Werte:";
			pnl.Controls.Add(l);

			int dL = 3;
			int dT = l.Top + l.Height + 3;

			// Cast once per panel build; all 25 ValueChanged handlers write into this same array.
			var d = (float[,])matrix;
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					var n = new NumericUpDown();
					n.Width = 37;
					n.DecimalPlaces = 2;
					n.Increment = 1;
					n.Minimum = -99999;
					n.Maximum = 99999;
					// Editors are 37 wide with a 2 pixel gap; e.g. x = 4 gives Left = 3 + 39 * 4 =
					// 159.
					n.Left = dL + (n.Width + 2) * x;
					n.Top = dT + (n.Height + 2) * y;
					n.Tag = new Point(x, y);
					n.ValueChanged += delegate {
						var p = (Point)n.Tag;
						d[p.X, p.Y] = Convert.ToSingle(n.Value);
					};

					nums[x, y] = n;
					pnl.Controls.Add(n);
				}
			}
			RefreshNumerics();

			var btn = new Button();
			btn.Text = "Änderung übernehmen";
			// The button sits below the bottom-left editor, nums[0, 4].
			btn.Left = nums[0, 4].Left;
			btn.Top = nums[0, 4].Top + nums[0, 4].Height + 3;
			// The button repaints and activates the node, so Work sends the current matrix.
			btn.Click += delegate {
				SaveRepaintCustomArea();
				Activate();
			};
			pnl.Controls.Add(btn);


			pnl.ResumeLayout(true);
			ctrlPanelExt.Control = pnl;
		}

		/// <summary>
		/// nums exists only after InitControlPanel, so without a control panel there is nothing to
		/// refresh.
		/// </summary>
		void RefreshNumerics() {
			if (NodeControlPanelExtension != null) {
				for (int x = 0; x < 5; x++) {
					for (int y = 0; y < 5; y++) {
						nums[x, y].Value = Convert.ToDecimal(matrix[x, y]);
					}
				}
			}
		}

		public override void Work(TokenSet ts) {
			matrixOP.UpdateToken(new Token(matrix));
		}

		public override void OnStore(IPropertyWriter pw) {
			base.OnStore(pw);
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					// Keys run from "0,0" to "4,4", giving 25 properties.
					string key = string.Concat(x, ",", y);
					pw.WriteProperty(key, matrix[x, y]);
				}
			}
		}

		public override void OnRestore(IPropertyReader pr) {
			base.OnRestore(pr);
			var data = (float[,])matrix;
			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					string key = string.Concat(x, ",", y);
					// A missing key restores the element as 0.
					data[x, y] = pr.ReadPropertyAsSingle(key, 0.0f);
				}
			}
			RefreshNumerics();
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
			Font f = pp.GetFont(ThemeFont.Normal);
			Brush b = pp.GetBrush(ThemeColor.Text);

			for (int x = 0; x < 5; x++) {
				for (int y = 0; y < 5; y++) {
					// Each value steps a fifth of the area; in a 160x80 area, element (3, 2)
					// starts 96 pixels right and 32 pixels down.
					g.DrawString(matrix[x, y].ToString(CultureInfo.CurrentUICulture), f, b, area.X + ((x * (area.Width)) / 5.0f), area.Y + ((y * (area.Height)) / 5.0f));
				}
			}

		}
	}
}
