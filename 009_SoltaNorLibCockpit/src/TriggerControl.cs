/*
 * Shows a button captioned with the extension's name and, on each click, passes
 * ControlTrigger.Instance to the trigger extension. The caption follows later name changes through
 * the Name_ValueChanged subscription made on attach.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor;
using SoltaNor.Core;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Model;

namespace SoltaNor.Lib.Cockpit {
    public class TriggerControl : BaseCockpitControl {
        private IContainer components;
        private Button btnTrigger;

        public TriggerControl() {
            InitializeComponent();
        }

        private TriggerCockpitExtension TriggerExt {
            get { return Extension as TriggerCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();

            // The caption is set at once, because the event reports only later changes.
            btnTrigger.Text = Extension.Name.Value;
            Extension.Name.ValueChanged += Name_ValueChanged;
        }

        void Name_ValueChanged(object sender, EventArgs e) {
            btnTrigger.Text = Extension.Name.Value;
        }

        private void btnTrigger_Click(object sender, EventArgs e) {
            if (TriggerExt == null)
                return;
            // Clicks do nothing until a trigger extension is attached. The same
            // ControlTrigger.Instance object is passed on every click.
            TriggerExt.UpdateValue(ControlTrigger.Instance);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            btnTrigger = new Button();
            SuspendLayout();
            // 
            // btnTrigger
            // 
            btnTrigger.Dock = DockStyle.Fill;
            btnTrigger.Location = new Point(16, 24);
            btnTrigger.Name = "btnTrigger";
            btnTrigger.Size = new Size(208, 26);
            btnTrigger.TabIndex = 4;
            btnTrigger.Text = "Beschriftung";
            btnTrigger.UseVisualStyleBackColor = true;
            btnTrigger.Click += btnTrigger_Click;
            // 
            // TriggerControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnTrigger);
            Name = "TriggerControl";
            Size = new Size(224, 50);
            Controls.SetChildIndex(btnTrigger, 0);
            ResumeLayout(false);
        }
    }
}
