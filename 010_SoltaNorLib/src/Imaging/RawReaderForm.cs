/*
 * Modal dialog that asks how to interpret a raw file and returns the decoded Bitmap. ReadRAWFile
 * shows the form. OK copies the control values into a RAWProcessor and reads the file, closing
 * with DialogResult.OK only on success. On failure it shows the processor's message and keeps the
 * dialog open.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SoltaNor.Lib.Imaging
{
	public partial class RAWReaderForm : Form
	{

		private readonly String file;
		private Bitmap bitmap;

		public static Bitmap ReadRAWFile(String file)
		{
			RAWReaderForm f = new RAWReaderForm(file);
			f.ShowDialog();

			// Cancel or closing the window gives null.
			if (f.DialogResult == DialogResult.OK) return f.RAWBitmap;
			else return null;
		}

		internal RAWReaderForm(String file)
		{
			this.file = file;
			InitializeComponent();
		}

		public Bitmap RAWBitmap => bitmap;

		private void chkAutoHeader_CheckedChanged(object sender, EventArgs e) { lblHeader.Enabled = numHeader.Enabled = !chkAutoHeader.Checked; }
		private void radSW_CheckedChanged(object sender, EventArgs e) {	lblInterleaved.Enabled = chkInterleaved.Enabled = !radSW.Checked; }

		private void btnCancel_Click(object sender, EventArgs e) { Close(); }
		private void btnOK_Click(object sender, EventArgs e)
		{
			RAWProcessor rProc = new RAWProcessor();

			rProc.AutoHeader = chkAutoHeader.Checked;
			// The SW option maps to one channel, read as gray; RGB and BGR both mean three
			// channels.
			rProc.Channels = radSW.Checked ? 1 : 3;
			rProc.ColorMode = radBGR.Checked ? ColorModes.BGR : ColorModes.RGB;
			rProc.HeaderLength = (int)numHeader.Value;
			rProc.Height = (int)numHeight.Value;
			rProc.Interleaved = chkInterleaved.Checked;
			rProc.Inverted = chkInvert.Checked;
			rProc.Width = (int)numWidth.Value;

			bitmap = rProc.Read(file);

			if (bitmap == null) MessageBox.Show(rProc.ErrMsg, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			else
			{
				DialogResult = DialogResult.OK;
				Close();
			}
		}
	}
}
