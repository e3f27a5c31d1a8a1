/*
 * A WinForms panel that drives a VideoInputGrabber. Assigning the grabber fills the device list
 * from VideoInputInfo.GetAllVideoInputs and selects an entry, and the selection-change handler
 * hands the chosen device back to the grabber. The buttons call the grabber's Start, Stop and
 * property-page methods. Each handler returns early without a grabber and shows any exception in a
 * warning box instead of letting it leave the UI event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.Lib.DirectShow {
  /// <summary>
  /// Control panel of NVideoInput: picks the video input device (a grabber without one takes the
  /// first listed), starts and stops grabbing and opens the device's and the format's property pages.
  /// </summary>
  class VideoInputControl : UserControl {
    public VideoInputControl() {
      InitializeComponent();
    }

    VideoInputGrabber grabber;
    public VideoInputGrabber VideoInputGrabber {
      get { return grabber; }
      set {
        grabber = value;
        // The list is rebuilt on every assignment, so a null grabber leaves it empty.
        cbDevice.Items.Clear();
        if (grabber == null) return;
        foreach (VideoInputInfo info in VideoInputInfo.GetAllVideoInputs()) cbDevice.Items.Add(info);
        // Changing the selection raises SelectedIndexChanged, which writes the device back to the
        // grabber; for an uninitialized grabber, selecting index 0 is what gives it the first
        // device.
        if (grabber.IsInitialized) cbDevice.SelectedItem = grabber.VideoInput;
        else if (cbDevice.Items.Count > 0) cbDevice.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Start and stop are enabled and disabled together; the getter reports the start button's state.
    /// </summary>
    public bool RunControlAllowed {
      get { return btnStart.Enabled; }
      set {
        btnStart.Enabled = value;
        btnStop.Enabled = value;
      }
    }

    void cbDevice_SelectedIndexChanged(object sender, EventArgs e) {
      // SelectedItem is null after Items.Clear, so clearing the list never reaches the grabber.
      if (grabber == null || cbDevice.SelectedItem == null) return;
      try {
        grabber.VideoInput = (VideoInputInfo)cbDevice.SelectedItem;
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.NVideoInput_DeviceSelectionFailed + "\n\n" + ex,
            Properties.Resources.NVideoInput_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnStart_Click(object sender, EventArgs e) {
      // Start and Stop need an initialized grabber, unlike the property pages, which only need a
      // grabber.
      if (grabber == null || !grabber.IsInitialized) return;
      try {
        grabber.Start();
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoInputControl_StartFailed + "\n\n" + ex,
            Properties.Resources.VideoInputControl_Start, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnStop_Click(object sender, EventArgs e) {
      if (grabber == null || !grabber.IsInitialized) return;
      try {
        grabber.Stop();
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoInputControl_StopFailed + "\n\n" + ex,
            Properties.Resources.VideoInputControl_Stop, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnDeviceProps_Click(object sender, EventArgs e) {
      if (grabber == null) return;
      try {
        grabber.ShowDevicePropertyPage(this);
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoInputControl_ShowDevicePropsFailed + "\n\n" + ex,
            Properties.Resources.VideoInputControl_ShowDeviceProps, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnFormatProps_Click(object sender, EventArgs e) {
      if (grabber == null) return;
      try {
        grabber.ShowCapturePropertyPage(this);
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoInputControl_ShowFormatPropsFailed + "\n\n" + ex,
            Properties.Resources.VideoInputControl_ShowFormatProps, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    IContainer components;
    ComboBox cbDevice;
    Button btnStart;
    Button btnStop;
    Button btnDeviceProps;
    Button btnFormatProps;

    /// <summary>
    /// Lays out the combo box across the top and the four 54-pixel buttons in a row beneath it, at
    /// x = 3, 63, 123 and 183, in a 240 x 56 control.
    /// </summary>
    void InitializeComponent() {
      this.cbDevice = new System.Windows.Forms.ComboBox();
      this.btnStart = new System.Windows.Forms.Button();
      this.btnStop = new System.Windows.Forms.Button();
      this.btnDeviceProps = new System.Windows.Forms.Button();
      this.btnFormatProps = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // cbDevice
      // 
      this.cbDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbDevice.Location = new System.Drawing.Point(3, 3);
      this.cbDevice.Name = "cbDevice";
      this.cbDevice.Size = new System.Drawing.Size(234, 21);
      this.cbDevice.TabIndex = 0;
      this.cbDevice.SelectedIndexChanged += new System.EventHandler(this.cbDevice_SelectedIndexChanged);
      // 
      // btnStart
      // 
      this.btnStart.Location = new System.Drawing.Point(3, 30);
      this.btnStart.Name = "btnStart";
      this.btnStart.Size = new System.Drawing.Size(54, 23);
      this.btnStart.TabIndex = 1;
      this.btnStart.Text = "Start";
      this.btnStart.UseVisualStyleBackColor = true;
      this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
      // 
      // btnStop
      // 
      this.btnStop.Location = new System.Drawing.Point(63, 30);
      this.btnStop.Name = "btnStop";
      this.btnStop.Size = new System.Drawing.Size(54, 23);
      this.btnStop.TabIndex = 2;
      this.btnStop.Text = "Stop";
      this.btnStop.UseVisualStyleBackColor = true;
      this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
      // 
      // btnDeviceProps
      // 
      this.btnDeviceProps.Location = new System.Drawing.Point(123, 30);
      this.btnDeviceProps.Name = "btnDeviceProps";
      this.btnDeviceProps.Size = new System.Drawing.Size(54, 23);
      this.btnDeviceProps.TabIndex = 3;
      this.btnDeviceProps.Text = "Device";
      this.btnDeviceProps.UseVisualStyleBackColor = true;
      this.btnDeviceProps.Click += new System.EventHandler(this.btnDeviceProps_Click);
      // 
      // btnFormatProps
      // 
      this.btnFormatProps.Location = new System.Drawing.Point(183, 30);
      this.btnFormatProps.Name = "btnFormatProps";
      this.btnFormatProps.Size = new System.Drawing.Size(54, 23);
      this.btnFormatProps.TabIndex = 4;
      this.btnFormatProps.Text = "Format";
      this.btnFormatProps.UseVisualStyleBackColor = true;
      this.btnFormatProps.Click += new System.EventHandler(this.btnFormatProps_Click);
      // 
      // VideoInputControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnFormatProps);
      this.Controls.Add(this.btnDeviceProps);
      this.Controls.Add(this.btnStop);
      this.Controls.Add(this.btnStart);
      this.Controls.Add(this.cbDevice);
      this.Name = "VideoInputControl";
      this.Size = new System.Drawing.Size(240, 56);
      this.ResumeLayout(false);

    }
  }
}
