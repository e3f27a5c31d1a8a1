/*
 * A cockpit control that edits a StringCockpitExtension's text in a text box. On attaching it
 * copies MaxLength, Multiline and the value, and subscribes to the two settings' ValueChanged so
 * later changes reach the box. These subscriptions are removed in OnCockpitExtensionRemoving. Text
 * changes, including one caused by attaching when the text differs, are passed to UpdateValue.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;

namespace SoltaNor.Lib.Cockpit {
    public class StringControl : BaseCockpitControl {
        private IContainer components;
        private TextBox txtValue;

        public StringControl() {
            InitializeComponent();
        }

        private StringCockpitExtension StringExt {
            get { return Extension as StringCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();

            if (StringExt == null)
                return;

            MaxLength = StringExt.MaxLength.Value;
            Multiline = StringExt.Multiline.Value;
            // A null value is shown as empty text.
            Value = StringExt.Value ?? "";
            StringExt.MaxLength.ValueChanged += MaxLength_ValueChanged;
            StringExt.Multiline.ValueChanged += Multiline_ValueChanged;
        }

        protected override void OnCockpitExtensionRemoving() {
            if (StringExt != null) {
                StringExt.MaxLength.ValueChanged -= MaxLength_ValueChanged;
                StringExt.Multiline.ValueChanged -= Multiline_ValueChanged;
            }
            base.OnCockpitExtensionRemoving();
        }

        void MaxLength_ValueChanged(object sender, EventArgs e) {
            MaxLength = StringExt.MaxLength.Value;
        }

        void Multiline_ValueChanged(object sender, EventArgs e) {
            Multiline = StringExt.Multiline.Value;
        }

        public string Value {
            get { return txtValue.Text; }
            set { txtValue.Text = value; }
        }

        /// <summary>
        /// The most characters that can be typed; 0 (or less) sets no limit.
        /// </summary>
        public int MaxLength {
            // Int32.MaxValue stands for "no limit". For example, setting -5 stores Int32.MaxValue
            // and reads back as 0, while setting 10 stores and reads 10.
            get { return txtValue.MaxLength == Int32.MaxValue ? 0 : txtValue.MaxLength; }
            set { txtValue.MaxLength = value > 0 ? value : Int32.MaxValue; }
        }

        /// <summary>
        /// A multi-line box takes four more lines of height.
        /// </summary>
        public bool Multiline {
            get { return txtValue.Multiline; }
            set {
                // Returning early keeps an unchanged setting from resetting the height.
                if (txtValue.Multiline == value)
                    return;
                txtValue.Multiline = value;
                // With AcceptsReturn, Enter inserts a new line in multi-line mode instead of going
                // to the form's accept button.
                txtValue.AcceptsReturn = value;
                txtValue.ScrollBars = value ? ScrollBars.Vertical : ScrollBars.None;
                // The height is the base class's title region plus 80 or 20 pixels, so it follows
                // the mode on each switch.
                Height = TitleRegionHeight + (value ? 80 : 20);
            }
        }

        /// <summary>
        /// Every change of the text, typed or set, goes to the extension.
        /// </summary>
        private void txtValue_TextChanged(object sender, EventArgs e) {
            if (StringExt != null)
                StringExt.UpdateValue(Value);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            txtValue = new TextBox();
            SuspendLayout();
            // 
            // txtValue
            // 
            txtValue.Dock = DockStyle.Fill;
            txtValue.Location = new Point(16, 24);
            txtValue.Name = "txtValue";
            txtValue.Size = new Size(208, 20);
            txtValue.TabIndex = 4;
            txtValue.TextChanged += txtValue_TextChanged;
            // 
            // StringControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(txtValue);
            Name = "StringControl";
            Size = new Size(224, 44);
            Controls.SetChildIndex(txtValue, 0);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
