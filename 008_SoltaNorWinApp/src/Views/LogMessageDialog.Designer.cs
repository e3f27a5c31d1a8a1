namespace SoltaNor.WinApp.Views
{
	partial class LogMessageDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogMessageDialog));
			this.txtText = new System.Windows.Forms.TextBox();
			this.txtData = new System.Windows.Forms.TextBox();
			this.lblIdCaption = new System.Windows.Forms.Label();
			this.lblTypCaption = new System.Windows.Forms.Label();
			this.lblId = new System.Windows.Forms.Label();
			this.lblTyp = new System.Windows.Forms.Label();
			this.lblSourceCaption = new System.Windows.Forms.Label();
			this.lblSource = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.picSymbol = new System.Windows.Forms.PictureBox();
			this.lblTimeCaption = new System.Windows.Forms.Label();
			this.lblTime = new System.Windows.Forms.Label();
			this.lblLocationCaption = new System.Windows.Forms.Label();
			this.lblLocation = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picSymbol)).BeginInit();
			this.SuspendLayout();
			// 
			// txtText
			// 
			this.txtText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtText.BackColor = System.Drawing.SystemColors.Window;
			this.txtText.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtText.Location = new System.Drawing.Point(12, 68);
			this.txtText.Multiline = true;
			this.txtText.Name = "txtText";
			this.txtText.ReadOnly = true;
			this.txtText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtText.Size = new System.Drawing.Size(480, 94);
			this.txtText.TabIndex = 11;
			this.txtText.WordWrap = false;
			// 
			// txtData
			// 
			this.txtData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtData.BackColor = System.Drawing.SystemColors.Control;
			this.txtData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtData.ForeColor = System.Drawing.SystemColors.ControlText;
			this.txtData.Location = new System.Drawing.Point(12, 168);
			this.txtData.Multiline = true;
			this.txtData.Name = "txtData";
			this.txtData.ReadOnly = true;
			this.txtData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtData.Size = new System.Drawing.Size(480, 73);
			this.txtData.TabIndex = 12;
			// 
			// lblIdCaption
			// 
			this.lblIdCaption.AutoSize = true;
			this.lblIdCaption.Location = new System.Drawing.Point(39, 15);
			this.lblIdCaption.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.lblIdCaption.Name = "lblIdCaption";
			this.lblIdCaption.Size = new System.Drawing.Size(21, 13);
			this.lblIdCaption.TabIndex = 1;
			this.lblIdCaption.Text = "ID:";
			// 
			// lblTypCaption
			// 
			this.lblTypCaption.AutoSize = true;
			this.lblTypCaption.Location = new System.Drawing.Point(114, 15);
			this.lblTypCaption.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.lblTypCaption.Name = "lblTypCaption";
			this.lblTypCaption.Size = new System.Drawing.Size(28, 13);
			this.lblTypCaption.TabIndex = 3;
			this.lblTypCaption.Text = "Typ:";
			// 
			// lblId
			// 
			this.lblId.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblId.Location = new System.Drawing.Point(60, 15);
			this.lblId.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.lblId.Name = "lblId";
			this.lblId.Size = new System.Drawing.Size(42, 13);
			this.lblId.TabIndex = 2;
			this.lblId.Text = "<ID>";
			// 
			// lblTyp
			// 
			this.lblTyp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTyp.Location = new System.Drawing.Point(142, 15);
			this.lblTyp.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.lblTyp.Name = "lblTyp";
			this.lblTyp.Size = new System.Drawing.Size(67, 13);
			this.lblTyp.TabIndex = 4;
			this.lblTyp.Text = "<Typ>";
			// 
			// lblSourceCaption
			// 
			this.lblSourceCaption.AutoSize = true;
			this.lblSourceCaption.Location = new System.Drawing.Point(221, 15);
			this.lblSourceCaption.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.lblSourceCaption.Name = "lblSourceCaption";
			this.lblSourceCaption.Size = new System.Drawing.Size(40, 13);
			this.lblSourceCaption.TabIndex = 5;
			this.lblSourceCaption.Text = "Quelle:";
			// 
			// lblSource
			// 
			this.lblSource.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSource.Location = new System.Drawing.Point(261, 15);
			this.lblSource.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.lblSource.Name = "lblSource";
			this.lblSource.Size = new System.Drawing.Size(74, 13);
			this.lblSource.TabIndex = 6;
			this.lblSource.Text = "<Quelle>";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(399, 247);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(93, 23);
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "S&chließen";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// picSymbol
			// 
			this.picSymbol.Location = new System.Drawing.Point(12, 13);
			this.picSymbol.Name = "picSymbol";
			this.picSymbol.Size = new System.Drawing.Size(16, 16);
			this.picSymbol.TabIndex = 10;
			this.picSymbol.TabStop = false;
			// 
			// lblTimeCaption
			// 
			this.lblTimeCaption.AutoSize = true;
			this.lblTimeCaption.Location = new System.Drawing.Point(347, 15);
			this.lblTimeCaption.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.lblTimeCaption.Name = "lblTimeCaption";
			this.lblTimeCaption.Size = new System.Drawing.Size(28, 13);
			this.lblTimeCaption.TabIndex = 7;
			this.lblTimeCaption.Text = "Zeit:";
			// 
			// lblTime
			// 
			this.lblTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTime.Location = new System.Drawing.Point(375, 15);
			this.lblTime.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(124, 13);
			this.lblTime.TabIndex = 8;
			this.lblTime.Text = "<Zeit>";
			// 
			// lblLocationCaption
			// 
			this.lblLocationCaption.AutoSize = true;
			this.lblLocationCaption.Location = new System.Drawing.Point(39, 40);
			this.lblLocationCaption.Name = "lblLocationCaption";
			this.lblLocationCaption.Size = new System.Drawing.Size(53, 13);
			this.lblLocationCaption.TabIndex = 9;
			this.lblLocationCaption.Text = "Ursprung:";
			// 
			// lblLocation
			// 
			this.lblLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLocation.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblLocation.Location = new System.Drawing.Point(98, 40);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(394, 15);
			this.lblLocation.TabIndex = 10;
			this.lblLocation.Text = "<Ursprung im Quelltext>";
			// 
			// LogMessageDialog
			// 
			this.AcceptButton = this.btnClose;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(504, 282);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.lblLocationCaption);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.lblTimeCaption);
			this.Controls.Add(this.picSymbol);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblSource);
			this.Controls.Add(this.lblSourceCaption);
			this.Controls.Add(this.lblTyp);
			this.Controls.Add(this.lblId);
			this.Controls.Add(this.lblTypCaption);
			this.Controls.Add(this.lblIdCaption);
			this.Controls.Add(this.txtData);
			this.Controls.Add(this.txtText);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(520, 320);
			this.Name = "LogMessageDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Nachrichtendetails";
			this.Load += new System.EventHandler(this.LogMessageDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this.picSymbol)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TextBox txtText;
		private System.Windows.Forms.TextBox txtData;
		private System.Windows.Forms.Label lblIdCaption;
		private System.Windows.Forms.Label lblTypCaption;
		private System.Windows.Forms.Label lblId;
		private System.Windows.Forms.Label lblTyp;
		private System.Windows.Forms.Label lblSourceCaption;
		private System.Windows.Forms.Label lblSource;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.PictureBox picSymbol;
		private System.Windows.Forms.Label lblTimeCaption;
		private System.Windows.Forms.Label lblTime;
		private System.Windows.Forms.Label lblLocationCaption;
		private System.Windows.Forms.Label lblLocation;
	}
}
