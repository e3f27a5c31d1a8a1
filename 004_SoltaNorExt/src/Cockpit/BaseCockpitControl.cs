/*
 * Base user control for one cockpit tile: a title bar with a caption, an auto-publish toggle and a
 * manual publish button, bound to a CockpitExtension. Assigning Extension first detaches the old
 * extension's Name and AutoPublish handlers, then copies the new extension's current caption,
 * auto-publish flag and in-port state into the controls and subscribes to their changes. Clicking
 * the toggle writes back to AutoPublish.Value, and the publish button stays enabled only while
 * auto-publish is off. Height changes ask a CockpitPanel parent to re-stack its children.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using SoltaNor.Core;
using SoltaNor.Model;

#endregion

namespace SoltaNor.Ext.Cockpit
{
    public partial class BaseCockpitControl: UserControl
    {
        protected BaseCockpitControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Last height seen. Only height is tracked because the panel sets each child's width
        /// itself; that width change raises SizeChanged again, but the unchanged height stops a
        /// second rearrange.
        /// </summary>
        private int oldHeight = 0;
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Height != this.oldHeight)
            {
                this.oldHeight = this.Height;
                if (this.Parent != null && this.Parent is CockpitPanel)
                {
                    var panel = (CockpitPanel)this.Parent;
                    panel.SuspendLayout();
                    panel.RearrangeControls();
                    panel.ResumeLayout();
                }
            }
        }

        protected string CockpitCaption
        {
            get { return this.lblCaption.Text; }
            set { this.lblCaption.Text = value; }
        }


        /// <summary>
        /// Height of the title bar, 24 pixels in the designer, so subclasses can place their
        /// content below it.
        /// </summary>
        protected int TitleRegionHeight
        {
            get { return this.panelTitle.Height; }
        }

        private CockpitExtension extension;
        public CockpitExtension Extension
        {
            get { return this.extension; }
            set
            {
                // Reassigning the same extension returns early so handlers are not subscribed
                // twice. The removing hook runs while the field still holds the old extension,
                // because it reads this.Extension.
                if (this.extension == value)
                    return;
                if (this.extension != null)
                    this.OnCockpitExtensionRemoving();
                this.extension = value;
                if (this.extension != null)
                    this.OnCockpitExtensionAttaching();
            }
        }

        /// <summary>
        /// Overrides should call the base method so the three handlers are detached before the
        /// field changes.
        /// </summary>
        protected virtual void OnCockpitExtensionRemoving()
        {
            this.Extension.Name.ValueChanged -= new EventHandler(this.CockpitExtension_NameChanged);
            this.Extension.AutoPublish.ValueChanged -= new EventHandler(this.CockpitExtension_AutoPublishChanged);
            this.Extension.AutoPublish.IsInPortConnectedChanged -= new EventHandler(AutoPublishIsInPortConnectedChanged);
        }

        /// <summary>
        /// Current values are pushed before subscribing, so the tile shows the extension's state at
        /// attach time even if no change event follows.
        /// </summary>
        protected virtual void OnCockpitExtensionAttaching()
        {
            this.CockpitExtension_NameChanged(this.Extension, EventArgs.Empty);
            this.CockpitExtension_AutoPublishChanged(this.Extension, EventArgs.Empty);
            this.UpdateChkAutoPublishVisibility();
            this.Extension.Name.ValueChanged += new EventHandler(this.CockpitExtension_NameChanged);
            this.Extension.AutoPublish.ValueChanged += new EventHandler(this.CockpitExtension_AutoPublishChanged);
            this.Extension.AutoPublish.IsInPortConnectedChanged += new EventHandler(AutoPublishIsInPortConnectedChanged);
        }

        void AutoPublishIsInPortConnectedChanged(object sender, EventArgs e)
        {
            this.UpdateChkAutoPublishVisibility();
        }

        private void UpdateChkAutoPublishVisibility()
        {
            // The in-port event may arrive on another thread; Invoke runs the update synchronously
            // on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new SimpleMethod(this.UpdateChkAutoPublishVisibility));
                return;
            }
            this.chkAutoPublish.Visible = !this.Extension.AutoPublish.IsInPortConnected;
        }
        private void CockpitExtension_NameChanged(object sender, EventArgs e)
        {
            this.CockpitCaption = this.extension.Name.Value;
        }

        private void CockpitExtension_AutoPublishChanged(object sender, EventArgs e)
        {
            // The comparison breaks the loop: setting Checked raises
            // chkAutoPublish_CheckedChanged, which writes Value back, and an equal value would
            // just repeat this.
            if (this.Extension.AutoPublish.Value != this.chkAutoPublish.Checked)
                this.chkAutoPublish.Checked = this.Extension.AutoPublish.Value;
        }

        private void chkAutoPublish_CheckedChanged(object sender, EventArgs e)
        {
            // Visuals update even with no extension attached; only the write-back needs the null
            // check.
            this.chkAutoPublish.BackColor = this.chkAutoPublish.Checked ? SystemColors.Highlight : SystemColors.ControlDark;
            this.btnPublish.Enabled = !this.chkAutoPublish.Checked;
            if (this.Extension != null)
                this.Extension.AutoPublish.Value = this.chkAutoPublish.Checked;
        }

        private void btnPublish_Click(object sender, EventArgs e)
        {
            if (this.Extension != null)
                this.Extension.PublishValue();
        }


        /// <summary>
        /// Disposes the designer container, which owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

    }
}
