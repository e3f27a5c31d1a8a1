/*
 * A node that holds a 3x3 float matrix edited by the user and sends it on its "matrix" output. The
 * same Matrix instance goes into every token, both at construction and in each Work. Edits from
 * the control panel's NumericUpDown grid therefore write directly into the object the output
 * refers to. The panel's button repaints the node, activates it and marks the graph dirty. OnStore
 * and OnRestore keep each element under a key "x,y", and a restore also refreshes the editors.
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
	[StaticNodeInfo(typeof(NMatrixBox3x3), "GetNodeInfo")]
	public class NMatrixBox3x3 : VisualNode {
		readonly OutPort matrixOP;

		/// <summary>
		/// Created once and placed in every output token; indexed [x, y], with x as the column in
		/// both the editor grid and the painted area.
		/// </summary>
		readonly Matrix<float> matrix;

		NumericUpDown[,] nums;

		public static NodeInfoAttribute GetNodeInfo() {
			return new NodeInfoAttribute(Resources.NMatrixBox3x3_Caption, Resources.Group_Math, Resources.NMatrixBox3x3_Description);
		}

		public NMatrixBox3x3()
			: base(true, true) {
			matrixOP = new OutPort(this, "matrix", typeof(Matrix<float>));

			matrix = new Matrix<float>(3, 3, 0.0f);
			// Gives the output a token before Work has run.
			matrixOP.UpdateToken(new Token(matrix));
		}

		protected override void InitVisualization(NodeVisualization nVis) {
			nVis.ClientWidth = 96;
			nVis.ClientHeight = 48;
			nVis.ShowName = false;

			matrixOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
		}

		protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt) {
			var pnl = new Panel();
			pnl.Dock = DockStyle.Fill;
			pnl.SuspendLayout();

			nums = new NumericUpDown[3, 3];

			var l = new Label();
			l.Left = 0;
			l.Top = 4;
			l.Text = "Werte:";
			pnl.Controls.Add(l);

			// Grid origin: editors start 3 pixels from the left and 3 pixels below the label.
			int dL = 3;
			int dT = l.Top + l.Height + 3;

			for (int x = 0; x < 3; x++) {
				for (int y = 0; y < 3; y++) {
					var n = new NumericUpDown();
					n.Width = 60;
					n.DecimalPlaces = 2;
					n.Increment = 1;
					n.Minimum = -99999;
					n.Maximum = 99999;
					// Spacing is width plus 2; e.g. x = 1 gives Left = 3 + 62 = 65.
					n.Left = dL + (n.Width + 2) * x;
					n.Top = dT + (n.Height + 2) * y;
					n.Tag = new Point(x, y);
					n.ValueChanged += delegate {
						var p = (Point)n.Tag;
						// Writes into the matrix immediately; a new token is only sent when Work
						// runs, which the button triggers through Activate.
						matrix[p.X, p.Y] = Convert.ToSingle(n.Value);
					};

					nums[x, y] = n;
					pnl.Controls.Add(n);
				}
			}
			RefreshNumerics();

			var btn = new Button();
			btn.Text = "Änderung übernehmen";
			// The button sits below the bottom-left editor, nums[0, 2].
			btn.Left = nums[0, 2].Left;
			btn.Top = nums[0, 2].Top + nums[0, 2].Height + 3;
			btn.Click += delegate {
				SaveRepaintCustomArea();
				Activate();

				Graph.Dirty = true;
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
				for (int x = 0; x < 3; x++) {
					for (int y = 0; y < 3; y++) {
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
			for (int x = 0; x < 3; x++) {
				for (int y = 0; y < 3; y++) {
					// Keys have the form "2,1" for x = 2, y = 1, giving nine properties.
					string key = string.Concat(x, ",", y);
					pw.WriteProperty(key, matrix[x, y]);
				}
			}
		}

		public override void OnRestore(IPropertyReader pr) {
			base.OnRestore(pr);
			for (int x = 0; x < 3; x++) {
				for (int y = 0; y < 3; y++) {
					string key = string.Concat(x, ",", y);
					// A missing key restores the element as 0.
					matrix[x, y] = pr.ReadPropertyAsSingle(key, 0.0f);
				}
			}
			RefreshNumerics();
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
			Font f = pp.GetFont(ThemeFont.Normal);
			Brush b = pp.GetBrush(ThemeColor.Text);

			for (int x = 0; x < 3; x++) {
				for (int y = 0; y < 3; y++) {
					// Each value is placed at a third of the area per step; in a 96x48 area,
					// element (2, 1) starts 64 pixels right and 16 pixels down.
					g.DrawString(matrix[x, y].ToString(CultureInfo.CurrentUICulture), f, b, area.X + ((x * (area.Width)) / 3.0f), area.Y + ((y * (area.Height)) / 3.0f));
				}
			}

		}
	}
}
