namespace SoltaNor.Lib.Imaging {
	public partial class RAWReaderForm {
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent() {
			this.lblHeader = new System.Windows.Forms.Label();
			this.numWidth = new System.Windows.Forms.NumericUpDown();
			this.numHeight = new System.Windows.Forms.NumericUpDown();
			this.numHeader = new System.Windows.Forms.NumericUpDown();
			this.chkAutoHeader = new System.Windows.Forms.CheckBox();
			this.radRGB = new System.Windows.Forms.RadioButton();
			this.radBGR = new System.Windows.Forms.RadioButton();
			this.radSW = new System.Windows.Forms.RadioButton();
			this.chkInterleaved = new System.Windows.Forms.CheckBox();
			this.lblInterleaved = new System.Windows.Forms.Label();
			this.chkInvert = new System.Windows.Forms.CheckBox();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			System.Windows.Forms.Label lblWidth = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblHeight = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblColorMode = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblInvert = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeader)).BeginInit();
			this.SuspendLayout();
			// 
			// lblWidth
			// 
			lblWidth.Location = new System.Drawing.Point(12, 41);
			lblWidth.Name = "lblWidth";
			lblWidth.Size = new System.Drawing.Size(70, 14);
			lblWidth.TabIndex = 1;
			lblWidth.Text = "Br&eite in px:";
			// 
			// lblHeight
			// 
			lblHeight.Location = new System.Drawing.Point(12, 68);
			lblHeight.Name = "lblHeight";
			lblHeight.Size = new System.Drawing.Size(66, 14);
			lblHeight.TabIndex = 3;
			lblHeight.Text = "&Höhe in px:";
			// 
			// lblColorMode
			// 
			lblColorMode.Enabled = false;
			lblColorMode.Location = new System.Drawing.Point(12, 136);
			lblColorMode.Name = "lblColorMode";
			lblColorMode.Size = new System.Drawing.Size(69, 14);
			lblColorMode.TabIndex = 8;
			lblColorMode.Text = "&Farbmodus:";
			// 
			// lblInvert
			// 
			lblInvert.Enabled = false;
			lblInvert.Location = new System.Drawing.Point(12, 197);
			lblInvert.Name = "lblInvert";
			lblInvert.Size = new System.Drawing.Size(83, 14);
			lblInvert.TabIndex = 14;
			lblInvert.Text = "Interpretation:";
			// 
			// lblHeader
			// 
			this.lblHeader.Enabled = false;
			this.lblHeader.Location = new System.Drawing.Point(12, 102);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(79, 14);
			this.lblHeader.TabIndex = 5;
			this.lblHeader.Text = "Header&länge:";
			// 
			// numWidth
			// 
			this.numWidth.Location = new System.Drawing.Point(99, 39);
			this.numWidth.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numWidth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numWidth.Name = "numWidth";
			this.numWidth.Size = new System.Drawing.Size(79, 20);
			this.numWidth.TabIndex = 2;
			this.numWidth.Value = new decimal(new int[] {
            512,
            0,
            0,
            0});
			// 
			// numHeight
			// 
			this.numHeight.Location = new System.Drawing.Point(99, 66);
			this.numHeight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numHeight.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numHeight.Name = "numHeight";
			this.numHeight.Size = new System.Drawing.Size(79, 20);
			this.numHeight.TabIndex = 4;
			this.numHeight.Value = new decimal(new int[] {
            512,
            0,
            0,
            0});
			// 
			// numHeader
			// 
			this.numHeader.Enabled = false;
			this.numHeader.Location = new System.Drawing.Point(99, 100);
			this.numHeader.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numHeader.Name = "numHeader";
			this.numHeader.Size = new System.Drawing.Size(79, 20);
			this.numHeader.TabIndex = 6;
			// 
			// chkAutoHeader
			// 
			this.chkAutoHeader.Checked = true;
			this.chkAutoHeader.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoHeader.Location = new System.Drawing.Point(184, 102);
			this.chkAutoHeader.Name = "chkAutoHeader";
			this.chkAutoHeader.Size = new System.Drawing.Size(99, 17);
			this.chkAutoHeader.TabIndex = 7;
			this.chkAutoHeader.Text = "&Auto-Header";
			this.chkAutoHeader.UseVisualStyleBackColor = true;
			this.chkAutoHeader.CheckedChanged += new System.EventHandler(this.chkAutoHeader_CheckedChanged);
			// 
			// radRGB
			// 
			this.radRGB.Checked = true;
			this.radRGB.Location = new System.Drawing.Point(99, 134);
			this.radRGB.Name = "radRGB";
			this.radRGB.Size = new System.Drawing.Size(48, 17);
			this.radRGB.TabIndex = 9;
			this.radRGB.TabStop = true;
			this.radRGB.Text = "&RGB";
			this.radRGB.UseVisualStyleBackColor = true;
			// 
			// radBGR
			// 
			this.radBGR.Location = new System.Drawing.Point(153, 134);
			this.radBGR.Name = "radBGR";
			this.radBGR.Size = new System.Drawing.Size(48, 17);
			this.radBGR.TabIndex = 10;
			this.radBGR.Text = "&BGR";
			this.radBGR.UseVisualStyleBackColor = true;
			// 
			// radSW
			// 
			this.radSW.Location = new System.Drawing.Point(207, 134);
			this.radSW.Name = "radSW";
			this.radSW.Size = new System.Drawing.Size(43, 17);
			this.radSW.TabIndex = 11;
			this.radSW.Text = "&SW";
			this.radSW.UseVisualStyleBackColor = true;
			this.radSW.CheckedChanged += new System.EventHandler(this.radSW_CheckedChanged);
			// 
			// chkInterleaved
			// 
			this.chkInterleaved.Checked = true;
			this.chkInterleaved.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInterleaved.Location = new System.Drawing.Point(98, 165);
			this.chkInterleaved.Name = "chkInterleaved";
			this.chkInterleaved.Size = new System.Drawing.Size(92, 17);
			this.chkInterleaved.TabIndex = 13;
			this.chkInterleaved.Text = "I&nterleaved";
			this.chkInterleaved.UseVisualStyleBackColor = true;
			// 
			// lblInterleaved
			// 
			this.lblInterleaved.Enabled = false;
			this.lblInterleaved.Location = new System.Drawing.Point(12, 166);
			this.lblInterleaved.Name = "lblInterleaved";
			this.lblInterleaved.Size = new System.Drawing.Size(55, 14);
			this.lblInterleaved.TabIndex = 12;
			this.lblInterleaved.Text = "Ordnung:";
			// 
			// chkInvert
			// 
			this.chkInvert.Checked = true;
			this.chkInvert.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkInvert.Location = new System.Drawing.Point(98, 196);
			this.chkInvert.Name = "chkInvert";
			this.chkInvert.Size = new System.Drawing.Size(89, 17);
			this.chkInvert.TabIndex = 15;
			this.chkInvert.Text = "&Invertieren";
			this.chkInvert.UseVisualStyleBackColor = true;
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(12, 9);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(216, 14);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "Bitte beschreiben Sie das RAW-Format.";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(197, 229);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(73, 23);
			this.btnOK.TabIndex = 17;
			this.btnOK.Text = "&OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(116, 229);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 16;
			this.btnCancel.Text = "A&bbrechen";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// RAWReaderForm
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 264);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblInfo);
			this.Controls.Add(this.chkInvert);
			this.Controls.Add(this.chkInterleaved);
			this.Controls.Add(this.radSW);
			this.Controls.Add(this.radBGR);
			this.Controls.Add(this.radRGB);
			this.Controls.Add(this.chkAutoHeader);
			this.Controls.Add(this.numHeader);
			this.Controls.Add(this.numHeight);
			this.Controls.Add(lblInvert);
			this.Controls.Add(this.numWidth);
			this.Controls.Add(this.lblInterleaved);
			this.Controls.Add(lblColorMode);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(lblHeight);
			this.Controls.Add(lblWidth);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RAWReaderForm";
			this.ShowInTaskbar = false;
			this.Text = "RAW Eigenschaften";
			((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHeader)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.NumericUpDown numWidth;
		private System.Windows.Forms.NumericUpDown numHeight;
		private System.Windows.Forms.NumericUpDown numHeader;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.CheckBox chkAutoHeader;
		private System.Windows.Forms.RadioButton radRGB;
		private System.Windows.Forms.RadioButton radBGR;
		private System.Windows.Forms.RadioButton radSW;
		private System.Windows.Forms.CheckBox chkInterleaved;
		private System.Windows.Forms.Label lblInterleaved;
		private System.Windows.Forms.CheckBox chkInvert;
		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}
