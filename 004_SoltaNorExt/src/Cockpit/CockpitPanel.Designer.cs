namespace SoltaNor.Ext.Cockpit
{
    partial class CockpitPanel
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "CockpitPanel";
            this.ResumeLayout(false);
        }
    }
}
