/*
 * A cockpit control that shows a BooleanCockpitExtension's value as a check box and sends each
 * change back through UpdateValue. On attaching, the extension's value is copied into the box.
 * That raises CheckedChanged only when it differs from the box's state, and then echoes the same
 * value back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;

namespace SoltaNor.Lib.Cockpit {
    public class BooleanControl : BaseCockpitControl {
        private IContainer components;
        private CheckBox chkValue;

        public BooleanControl() {
            InitializeComponent();
        }

        private BooleanCockpitExtension BooleanExt {
            get { return Extension as BooleanCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();

            if (BooleanExt == null)
                return;

            Value = BooleanExt.Value;
        }

        public bool Value {
            get { return chkValue.Checked; }
            set { chkValue.Checked = value; }
        }

        /// <summary>
        /// Each tick or untick goes to the extension.
        /// </summary>
        private void chkValue_CheckedChanged(object sender, EventArgs e) {
            // BooleanExt is null when no extension of that type is attached; the change then stays
            // local to the box.
            if (BooleanExt != null)
                BooleanExt.UpdateValue(Value);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            chkValue = new CheckBox();
            SuspendLayout();
            // 
            // chkValue
            // 
            chkValue.Dock = DockStyle.Fill;
            chkValue.Location = new Point(16, 24);
            chkValue.Name = "chkValue";
            chkValue.Size = new Size(208, 20);
            chkValue.TabIndex = 4;
            chkValue.UseVisualStyleBackColor = true;
            chkValue.CheckedChanged += chkValue_CheckedChanged;
            // 
            // BooleanControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkValue);
            Name = "BooleanControl";
            Size = new Size(224, 44);
            Controls.SetChildIndex(chkValue, 0);
            ResumeLayout(false);
        }
    }
}
