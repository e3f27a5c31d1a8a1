namespace SoltaNor.WinApp
{
	partial class PropertyDialog
	{
		/// <summary>
		/// Designer-Komponenten.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Gibt die verwendeten Ressourcen frei.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen freigegeben werden sollen.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialisiert die Steuerelemente des Dialogs.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyDialog));
			this.propertyGrid = new System.Windows.Forms.PropertyGrid();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// propertyGrid
			// 
			this.propertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid.Location = new System.Drawing.Point(2, 2);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(480, 446);
			this.propertyGrid.TabIndex = 0;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(365, 454);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(107, 23);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "&Schließen";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// PropertyDialog
			// 
			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(484, 489);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.propertyGrid);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PropertyDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Eigenschaften";
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.PropertyGrid propertyGrid;
		private System.Windows.Forms.Button btnClose;
	}
}
