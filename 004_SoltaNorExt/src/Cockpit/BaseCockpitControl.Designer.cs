namespace SoltaNor.Ext.Cockpit
{
    partial class BaseCockpitControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblPadding;
        private System.Windows.Forms.Panel panelTitle;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Button btnPublish;
        private System.Windows.Forms.CheckBox chkAutoPublish;
        private System.Windows.Forms.ToolTip toolTip;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblPadding = new System.Windows.Forms.Label();
            this.panelTitle = new System.Windows.Forms.Panel();
            this.chkAutoPublish = new System.Windows.Forms.CheckBox();
            this.btnPublish = new System.Windows.Forms.Button();
            this.lblCaption = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPadding
            // 
            this.lblPadding.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblPadding.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.lblPadding.Location = new System.Drawing.Point(0, 24);
            this.lblPadding.MinimumSize = new System.Drawing.Size(16, 0);
            this.lblPadding.Name = "lblPadding";
            this.lblPadding.Size = new System.Drawing.Size(16, 39);
            this.lblPadding.TabIndex = 2;
            // 
            // panelTitle
            // 
            this.panelTitle.Controls.Add(this.chkAutoPublish);
            this.panelTitle.Controls.Add(this.btnPublish);
            this.panelTitle.Controls.Add(this.lblCaption);
            this.panelTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTitle.Location = new System.Drawing.Point(0, 0);
            this.panelTitle.Name = "panelTitle";
            this.panelTitle.Size = new System.Drawing.Size(224, 24);
            this.panelTitle.TabIndex = 3;
            // 
            // chkAutoPublish
            // 
            this.chkAutoPublish.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.chkAutoPublish.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkAutoPublish.BackColor = System.Drawing.SystemColors.Highlight;
            this.chkAutoPublish.Checked = true;
            this.chkAutoPublish.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoPublish.Location = new System.Drawing.Point(180, 0);
            this.chkAutoPublish.Margin = new System.Windows.Forms.Padding(0);
            this.chkAutoPublish.Name = "chkAutoPublish";
            this.chkAutoPublish.Size = new System.Drawing.Size(22, 22);
            this.chkAutoPublish.TabIndex = 1;
            this.toolTip.SetToolTip(this.chkAutoPublish, "Aktiviert das automatische Versenden der Daten bei Änderungen.");
            this.chkAutoPublish.UseVisualStyleBackColor = false;
            this.chkAutoPublish.CheckedChanged += new System.EventHandler(this.chkAutoPublish_CheckedChanged);
            // 
            // btnPublish
            // 
            this.btnPublish.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnPublish.Enabled = false;
            this.btnPublish.Location = new System.Drawing.Point(202, 0);
            this.btnPublish.Margin = new System.Windows.Forms.Padding(0);
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.Size = new System.Drawing.Size(22, 22);
            this.btnPublish.TabIndex = 2;
            this.toolTip.SetToolTip(this.btnPublish, "Bestätigt die Änderungen und versendet sie.");
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // lblCaption
            // 
            this.lblCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblCaption.AutoEllipsis = true;
            this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCaption.Location = new System.Drawing.Point(0, 1);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(177, 20);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "Beschriftung";
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // BaseCockpitControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblPadding);
            this.Controls.Add(this.panelTitle);
            this.Name = "BaseCockpitControl";
            this.Size = new System.Drawing.Size(224, 63);
            this.panelTitle.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
