/*
 * A WinForms control that draws an IMDO as a grid of numbered row heads, column heads and value
 * cells, with its own scrollbars and double-buffered painting. Setting DataSource recomputes the
 * scrollbar ranges and invalidates the control. OnPaint then reads the scrollbar values as the
 * first visible row and column and draws heads and cells until the client edge or the end of the
 * data. One-dimensional data is shown as a single column whose rows follow the vertical bar. For
 * two-dimensional data, dimension 1 gives the columns and dimension 2 the rows. Scroll events only
 * invalidate, so all drawing happens in OnPaint.
 */
using System.Windows.Forms;
using System.Drawing;
using SoltaNor.Types.Base;

namespace SoltaNor.Lib.Mathematics {
	public class MatrixDisplay : UserControl {
		private const int LINE_HEIGHT = 16;		// height of cells and line heads
		private const int HEAD_WIDTH = 40;		// width of line heads
		private const int FIELD_WIDTH = 40;		// width of cell widths
		/// <summary>
		/// Owned by the control; each paint allocates a back buffer from it.
		/// </summary>
		private readonly BufferedGraphicsContext bgc;

		private IMDO data;
		private System.ComponentModel.IContainer components;
		private HScrollBar hScrollBar;
		private VScrollBar vScrollBar;

		public MatrixDisplay() {
			bgc = new BufferedGraphicsContext();
			InitializeComponent();
			this.SetStyle(ControlStyles.Selectable, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			hScrollBar.Enabled = false;
			vScrollBar.Enabled = false;
		}

		public IMDO DataSource {
			get { return data; }
			set {
				data = value;
				UpdateScrollbars();
				Invalidate();
			}
		}

		/// <summary>
		/// Size of dimension 1, or 0 without data; for one-dimensional data this is the element
		/// count, shown as rows.
		/// </summary>
		public int DataWidth {
			get { return (data == null ? 0 : data.GetSize(1)); }
		}

		/// <summary>
		/// Size of dimension 2; OnPaint reads it only for data that is not one-dimensional.
		/// </summary>
		public int DataHeight {
			get { return (data == null ? 0 : data.GetSize(2)); }
		}

		/// <summary>
		/// Ranges run from 0 to count - 1 so a bar's Value is the index of the first visible line
		/// or column; with LargeChange 1 the full range is reachable, e.g. DataWidth 10 gives
		/// values 0 to 9.
		/// </summary>
		private void UpdateScrollbars() {

			if (data != null) {
				// One-dimensional data has one column only, so the horizontal bar is disabled and
				// the vertical bar spans the element indices.
				if (data.DimensionCount == 1) {
					hScrollBar.Enabled = false;
					hScrollBar.Minimum = 0;
					hScrollBar.Maximum = 1;
					vScrollBar.Minimum = 0;
					vScrollBar.Maximum = DataWidth - 1;
					vScrollBar.Enabled = true;
				}
				else {
					hScrollBar.Minimum = 0;
					hScrollBar.Maximum = DataWidth - 1;
					hScrollBar.Enabled = true;
					vScrollBar.Minimum = 0;
					vScrollBar.Maximum = DataHeight - 1;
					vScrollBar.Enabled = true;
				}
			}
			else {
				hScrollBar.Enabled = false;
				vScrollBar.Enabled = false;
			}
		}

		/// <summary>
		/// Left empty so the background is not erased on screen before each paint; OnPaint clears
		/// the back buffer itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			// overriden with empty implementation for doublebuffered rendering
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Do doublebuffered painting
			Rectangle cr = this.ClientRectangle;
			// Everything is drawn into the buffer and copied to the screen in one Render, then the
			// buffer is disposed, so a new one is allocated on every paint.
			BufferedGraphics bfg = bgc.Allocate(e.Graphics, cr);
			Graphics g = bfg.Graphics;

			// 1. Clear everything
			g.Clear(SystemColors.Window);

			// 2. Fill corner box (placed where both scrollbars are)
			g.FillRectangle(SystemBrushes.ButtonFace, cr.Right - vScrollBar.Width, cr.Bottom - hScrollBar.Height, vScrollBar.Width, hScrollBar.Height);

			// 3. Fill cells + heads
			if (data != null) {
				if (data.DimensionCount == 1) {
					int vs = vScrollBar.Value;
					DrawLineHeads(g, vs, DataWidth);
					// A range of 0 to 1 draws a single column head, which DrawColumnHeads leaves
					// unlabeled.
					DrawColumnHeads(g, 0, 1);
					Draw1DCells(g, vs, DataWidth);
				}
				else {
					int hsb = hScrollBar.Value;
					int vsb = vScrollBar.Value;
					DrawLineHeads(g, vsb, DataHeight);
					DrawColumnHeads(g, hsb, DataWidth);
					Draw2DCells(g, hsb, DataWidth, vsb, DataHeight);
				}
			}

			// Flush graph.
			bfg.Render();
			bfg.Dispose();
		}

		// start = inclusive, end = exclusive
		private void DrawLineHeads(Graphics g, int start, int end) {
			int height = this.ClientSize.Height;
			int linenum = 0;
			StringFormat lh_fmt = new StringFormat();
			lh_fmt.FormatFlags = StringFormatFlags.NoWrap;
			lh_fmt.Alignment = StringAlignment.Far;
			lh_fmt.LineAlignment = StringAlignment.Center;
			while (((linenum + 1) * LINE_HEIGHT) < height && (start + linenum < end)) {
				Rectangle r = new Rectangle(0, (linenum + 1) * LINE_HEIGHT, HEAD_WIDTH, LINE_HEIGHT);
				g.FillRectangle(SystemBrushes.Highlight, r);
				g.DrawString((start + linenum).ToString(), this.Font, SystemBrushes.HighlightText, r, lh_fmt);

				// 3D shadow
				int lp = r.Bottom - 1;
				g.DrawLine(SystemPens.ButtonFace, 0, lp, r.Right - 1, lp);

				linenum++;
			}

			// 3D shadow
			g.DrawLine(SystemPens.ButtonShadow, HEAD_WIDTH - 1, 0, HEAD_WIDTH - 1, height);
		}

		// start (w) = inclusive, end (w) = exclusive
		private void DrawColumnHeads(Graphics g, int start, int end) {
			int width = this.ClientSize.Width;
			int colnum = 0;
			StringFormat cw_fmt = new StringFormat();
			cw_fmt.FormatFlags = StringFormatFlags.NoWrap;
			cw_fmt.Alignment = StringAlignment.Far;
			cw_fmt.LineAlignment = StringAlignment.Center;
			while (((HEAD_WIDTH + (colnum * FIELD_WIDTH)) < width && (start + colnum < end))) {
				Rectangle r = new Rectangle(HEAD_WIDTH + (colnum * FIELD_WIDTH), 0, FIELD_WIDTH, LINE_HEIGHT);
				g.FillRectangle(SystemBrushes.Highlight, r);
				// When end is 1 (the one-dimensional case) the single head gets no number.
				if (end > 1) {
					// Shrinks the rectangle by 2 pixels per side so right-aligned text keeps off
					// the border, then restores it so the separator uses the full width.
					r.Inflate(-2, 0);
					g.DrawString((start + colnum).ToString(), this.Font, SystemBrushes.HighlightText, r, cw_fmt);
					r.Inflate(2, 0);
				}

				// 3D shadow
				int rp = r.Right - 1;
				g.DrawLine(SystemPens.ButtonFace, rp, 0, rp, LINE_HEIGHT - 1);

				colnum++;
			}

			// 3D shadow
			g.DrawLine(SystemPens.ButtonShadow, 0, LINE_HEIGHT - 1, width, LINE_HEIGHT - 1);
		}

		/// <summary>
		/// Draws one column of values at x = FIELD_WIDTH, which equals HEAD_WIDTH, so it lines up
		/// under the single column head; each value is fetched with a one-element index.
		/// </summary>
		private void Draw1DCells(Graphics g, int start, int end) {
			int height = this.ClientSize.Height;

			StringFormat c_fmt = new StringFormat();
			c_fmt.FormatFlags = StringFormatFlags.NoWrap;
			c_fmt.Alignment = StringAlignment.Far;
			c_fmt.LineAlignment = StringAlignment.Center;

			int linenum;
			for (linenum = 0; (linenum + 1) * LINE_HEIGHT < height && (start + linenum < end); linenum++) {
				Rectangle r = new Rectangle(FIELD_WIDTH, (linenum + 1) * LINE_HEIGHT, FIELD_WIDTH, LINE_HEIGHT);

				object o = data.GetValueAsObject(new int[] { start + linenum });
				// A null value leaves the cell blank, but its grid lines are still drawn.
				if (o != null) {
					g.DrawString(o.ToString(), this.Font, SystemBrushes.WindowText, r, c_fmt);
				}

				g.DrawLine(SystemPens.ButtonFace, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
				g.DrawLine(SystemPens.ButtonFace, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
			}
		}

		// Draws the data matrix
		private void Draw2DCells(Graphics g, int startX, int endX, int startY, int endY) {
			int width, height;
			Size size = this.ClientSize;
			width = size.Width;
			height = this.ClientSize.Height;

			StringFormat c_fmt = new StringFormat();
			c_fmt.FormatFlags = StringFormatFlags.NoWrap;
			c_fmt.Alignment = StringAlignment.Far;
			c_fmt.LineAlignment = StringAlignment.Center;

			for (int linenum = 0; (linenum + 1) * LINE_HEIGHT < height && (startY + linenum < endY); linenum++) {
				for (int colnum = 0; (FIELD_WIDTH + (colnum * FIELD_WIDTH) < width) && (startX + colnum < endX); colnum++) {
					Rectangle r = new Rectangle(FIELD_WIDTH + (colnum * FIELD_WIDTH), (linenum + 1) * LINE_HEIGHT, FIELD_WIDTH, LINE_HEIGHT);

					object o = data.GetValueAsObject(new int[] { startX + colnum, startY + linenum });
					if (o != null) {
						r.Inflate(-2, 0);
						g.DrawString(o.ToString(), this.Font, SystemBrushes.WindowText, r, c_fmt);
						r.Inflate(2, 0);
					}

					g.DrawLine(SystemPens.ButtonFace, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
					g.DrawLine(SystemPens.ButtonFace, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
				}
			}
		}

		/// <summary>
		/// Scrolling only invalidates; OnPaint reads the new Value.
		/// </summary>
		private void vScrollBar_Scroll(object sender, ScrollEventArgs e) {
			this.Invalidate();
		}

		private void hScrollBar_Scroll(object sender, ScrollEventArgs e) {
			this.Invalidate();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// hScrollBar
			// 
			this.hScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.hScrollBar.LargeChange = 1;
			this.hScrollBar.Location = new System.Drawing.Point(0, 186);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.Size = new System.Drawing.Size(186, 14);
			this.hScrollBar.TabIndex = 0;
			this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
			this.vScrollBar.LargeChange = 1;
			this.vScrollBar.Location = new System.Drawing.Point(186, 0);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(14, 186);
			this.vScrollBar.TabIndex = 1;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// MatrixDisplay
			// 
			this.CausesValidation = false;
			this.Controls.Add(this.vScrollBar);
			this.Controls.Add(this.hScrollBar);
			this.Name = "MatrixDisplay";
			this.Size = new System.Drawing.Size(200, 200);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
