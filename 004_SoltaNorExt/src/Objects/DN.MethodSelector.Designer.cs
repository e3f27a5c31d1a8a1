namespace SoltaNor.Ext.Objects
{
    partial class MethodSelector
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

        private void InitializeComponent()
        {
            this.lblMethod = new System.Windows.Forms.Label();
            this.cmbMethod = new System.Windows.Forms.ComboBox();
            this.typeSelector = new TypeSelector();
            this.SuspendLayout();
            // 
            // lblMethod
            // 
            this.lblMethod.AutoSize = true;
            this.lblMethod.Enabled = false;
            this.lblMethod.Location = new System.Drawing.Point(0, 120);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Size = new System.Drawing.Size(52, 13);
            this.lblMethod.TabIndex = 0;
            this.lblMethod.Text = "Methode:";
            // 
            // cmbMethod
            // 
            this.cmbMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMethod.Enabled = false;
            this.cmbMethod.FormattingEnabled = true;
            this.cmbMethod.Location = new System.Drawing.Point(3, 136);
            this.cmbMethod.Name = "cmbMethod";
            this.cmbMethod.Size = new System.Drawing.Size(194, 21);
            this.cmbMethod.TabIndex = 1;
            this.cmbMethod.SelectedIndexChanged += new System.EventHandler(this.cmbMethod_SelectedIndexChanged);
            // 
            // typeSelector
            // 
            this.typeSelector.Dock = System.Windows.Forms.DockStyle.Top;
            this.typeSelector.Location = new System.Drawing.Point(0, 0);
            this.typeSelector.MinimumSize = new System.Drawing.Size(80, 120);
            this.typeSelector.Name = "typeSelector";
            this.typeSelector.Size = new System.Drawing.Size(200, 120);
            this.typeSelector.TabIndex = 2;
            this.typeSelector.Type = null;
            this.typeSelector.TypeSelected += new System.EventHandler(this.typeSelector_TypeSelected);
            // 
            // MethodSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.typeSelector);
            this.Controls.Add(this.cmbMethod);
            this.Controls.Add(this.lblMethod);
            this.MinimumSize = new System.Drawing.Size(80, 160);
            this.Name = "MethodSelector";
            this.Size = new System.Drawing.Size(200, 160);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblMethod;
        private System.Windows.Forms.ComboBox cmbMethod;
        private TypeSelector typeSelector;
    }
}
