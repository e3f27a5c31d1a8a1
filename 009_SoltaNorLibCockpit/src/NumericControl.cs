/*
 * Edits a number with either a NumericUpDown or a TrackBar with a value label, and keeps style,
 * range and decimal places in step with a numeric cockpit extension. Value, Min and Max read and
 * write whichever widget the current Style selects, so the hidden widget keeps old numbers. User
 * edits reach the extension through ValueChangedHandler. The blockValueChange flag stops the
 * control's own writes, made during attaching or a style switch, from being sent back. The
 * extension's setting events are subscribed on attach and removed on removal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Model;

namespace SoltaNor.Lib.Cockpit {
    public class NumericControl : BaseCockpitControl {
        /// <summary>
        /// While true, widget value events still refresh the label but do not call UpdateValue.
        /// </summary>
        private bool blockValueChange;
        private IContainer components;
        private NumericUpDown numUpDown;
        private TrackBar trackBar;
        private Label lblValue;

        public NumericControl() {
            InitializeComponent();
        }

        private NumericCockpitExtension NumericExt {
            get { return Extension as NumericCockpitExtension; }
        }

        protected override void OnCockpitExtensionAttaching() {
            base.OnCockpitExtensionAttaching();
            if (NumericExt == null) return;

            // Style is applied first so that Min, Max and Value are written to the widget that
            // style selects.
            blockValueChange = true;
            Style = NumericExt.Style.Value;
            Min = NumericExt.Min.Value;
            Max = NumericExt.Max.Value;
            DecimalPlaces = NumericExt.DecimalPlaces.Value;
            Value = NumericExt.Value;

            NumericExt.Style.ValueChanged += Style_ValueChanged;
            NumericExt.Min.ValueChanged += Min_ValueChanged;
            NumericExt.Max.ValueChanged += Max_ValueChanged;
            NumericExt.DecimalPlaces.ValueChanged += DecimalPlaces_ValueChanged;
            blockValueChange = false;
        }

        protected override void OnCockpitExtensionRemoving() {
            base.OnCockpitExtensionRemoving();

            if (NumericExt != null) {
                NumericExt.Style.ValueChanged -= Style_ValueChanged;
                NumericExt.Min.ValueChanged -= Min_ValueChanged;
                NumericExt.Max.ValueChanged -= Max_ValueChanged;
                NumericExt.DecimalPlaces.ValueChanged -= DecimalPlaces_ValueChanged;
            }
        }

        void Style_ValueChanged(object sender, EventArgs e) {
            Style = NumericExt.Style.Value;
        }

        void Min_ValueChanged(object sender, EventArgs e) {
            Min = NumericExt.Min.Value;
        }

        void Max_ValueChanged(object sender, EventArgs e) {
            Max = NumericExt.Max.Value;

        }
        void DecimalPlaces_ValueChanged(object sender, EventArgs e) {
            DecimalPlaces = NumericExt.DecimalPlaces.Value;
        }

        /// <summary>
        /// This default must match the designer visibility, where the trackBar is shown and
        /// numUpDown hidden. The Style setter returns early when the style is unchanged, so it
        /// would never correct the visibility.
        /// </summary>
        private NumericStyle numStyle = NumericStyle.Slider;
        public NumericStyle Style {
            get { return numStyle; }
            set {
                if (numStyle == value) return;

                // Saves the caller's flag, so a switch made during attaching still leaves blocking
                // on afterwards.
                var block = blockValueChange;
                blockValueChange = true;
                // These are read before numStyle changes, so they come from the old widget, and
                // written after it, so they go to the new one. Example: a slider at 30 in 0..100
                // switched to Textbox gives numUpDown Minimum 0, Maximum 100 and Value 30.
                var val = Value;
                var min = Min;
                var max = Max;
                numStyle = value;
                Min = min;
                Max = max;
                // The range is set before Value so the value is placed within the new limits.
                Value = val;
                blockValueChange = block;

                numUpDown.Visible = numStyle == NumericStyle.Textbox;
                trackBar.Visible = numStyle == NumericStyle.Slider;
                lblValue.Visible = numStyle == NumericStyle.Slider;
            }
        }

        public double Value {
            get {
                switch (Style) {
                    case NumericStyle.Textbox:
                        return Convert.ToDouble(numUpDown.Value);
                    case NumericStyle.Slider:
                        return Convert.ToDouble(trackBar.Value);
                }
                // A style that is neither Textbox nor Slider reads as 0. The Min and Max getters
                // below do the same.
                return 0;
            }
            set {
                if (Value == value) return;

                switch (Style) {
                    case NumericStyle.Textbox:
                        numUpDown.Value = Convert.ToDecimal(value);
                        break;
                    case NumericStyle.Slider:
                        // Convert.ToInt32 rounds halves to the even neighbour, so 2.5 becomes 2
                        // and 3.5 becomes 4 on the slider.
                        trackBar.Value = Convert.ToInt32(value);
                        break;
                }
            }
        }

        public double Min {
            get {
                switch (Style) {
                    case NumericStyle.Textbox:
                        return Convert.ToDouble(numUpDown.Minimum);
                    case NumericStyle.Slider:
                        return Convert.ToDouble(trackBar.Minimum);
                }
                return 0;
            }
            set {
                if (Min == value) return;

                switch (Style) {
                    case NumericStyle.Textbox:
                        numUpDown.Minimum = Convert.ToDecimal(value);
                        break;
                    case NumericStyle.Slider:
                        trackBar.Minimum = Convert.ToInt32(value);
                        break;
                }
            }
        }

        public double Max {
            get {
                switch (Style) {
                    case NumericStyle.Textbox:
                        return Convert.ToDouble(numUpDown.Maximum);
                    case NumericStyle.Slider:
                        return Convert.ToDouble(trackBar.Maximum);
                }
                return 0;
            }
            set {
                if (Max == value) return;

                switch (Style) {
                    case NumericStyle.Textbox:
                        numUpDown.Maximum = Convert.ToDecimal(value);
                        break;
                    case NumericStyle.Slider:
                        trackBar.Maximum = Convert.ToInt32(value);
                        break;
                }
            }
        }

        /// <summary>
        /// Affects only the NumericUpDown; the slider always holds integers.
        /// </summary>
        public byte DecimalPlaces {
            get { return Convert.ToByte(numUpDown.DecimalPlaces); }
            set { numUpDown.DecimalPlaces = value; }
        }

        private void ValueChangedHandler(object sender, EventArgs e) {
            // The label shows the value rounded to an integer and is refreshed even while
            // forwarding is blocked.
            lblValue.Text = Convert.ToInt32(Value).ToString();
            if (blockValueChange) return;
            if (NumericExt != null)
                NumericExt.UpdateValue(Value);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            numUpDown = new NumericUpDown();
            trackBar = new TrackBar();
            lblValue = new Label();
            ((ISupportInitialize)numUpDown).BeginInit();
            ((ISupportInitialize)trackBar).BeginInit();
            SuspendLayout();
            // 
            // numUpDown
            // 
            numUpDown.DecimalPlaces = 2;
            numUpDown.Dock = DockStyle.Fill;
            numUpDown.Location = new Point(16, 24);
            numUpDown.Name = "numUpDown";
            numUpDown.Size = new Size(208, 20);
            numUpDown.TabIndex = 4;
            numUpDown.ThousandsSeparator = true;
            numUpDown.Visible = false;
            numUpDown.ValueChanged += ValueChangedHandler;
            // 
            // trackBar
            // 
            trackBar.Dock = DockStyle.Fill;
            trackBar.LargeChange = 10;
            trackBar.Location = new Point(16, 24);
            trackBar.Maximum = 100;
            trackBar.Name = "trackBar";
            trackBar.Size = new Size(182, 36);
            trackBar.TabIndex = 5;
            trackBar.TickFrequency = 10;
            trackBar.TickStyle = TickStyle.TopLeft;
            trackBar.ValueChanged += ValueChangedHandler;
            trackBar.Scroll += ValueChangedHandler;
            // 
            // lblValue
            // 
            lblValue.Dock = DockStyle.Right;
            lblValue.Location = new Point(198, 24);
            lblValue.Name = "lblValue";
            lblValue.Size = new Size(26, 36);
            lblValue.TabIndex = 6;
            lblValue.Text = "0";
            lblValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // NumericControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(trackBar);
            Controls.Add(lblValue);
            Controls.Add(numUpDown);
            Name = "NumericControl";
            Size = new Size(224, 60);
            Controls.SetChildIndex(numUpDown, 0);
            Controls.SetChildIndex(lblValue, 0);
            Controls.SetChildIndex(trackBar, 0);
            ((ISupportInitialize)numUpDown).EndInit();
            ((ISupportInitialize)trackBar).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
