/*
 * A three-button WinForms strip that drives an assigned VideoPlayer: Play calls Start, Pause calls
 * Stop and Reset calls SeekStart. Each handler does nothing until a player is assigned and reports
 * itself initialized. Any exception from the player is caught and shown in a warning box, with the
 * resource text, two line breaks and the exception's full text, so a failed call never escapes the
 * click event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.Lib.DirectShow {
  class VideoFilePlayerControl : UserControl {
    public VideoFilePlayerControl() {
      InitializeComponent();
    }

    VideoPlayer player;
    public VideoPlayer VideoPlayer {
      get { return player; }
      set { player = value; }
    }

    /// <summary>
    /// One flag enables or disables Play and Pause together, but the getter reads only the Play
    /// button, so it reports that button's state.
    /// </summary>
    public bool RunControlAllowed {
      get { return btnStart.Enabled; }
      set {
        btnStart.Enabled = value;
        btnStop.Enabled = value;
      }
    }

    public bool ResetControlAllowed {
      get { return btnReset.Enabled; }
      set { btnReset.Enabled = value; }
    }

    void btnStart_Click(object sender, EventArgs e) {
      if (player == null || !player.IsInitialized) return;
      try {
        player.Start();
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoFilePlayerControl_StartFailed + "\n\n" + ex,
            Properties.Resources.VideoFilePlayerControl_Start,
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnStop_Click(object sender, EventArgs e) {
      if (player == null || !player.IsInitialized) return;
      try {
        player.Stop();
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoFilePlayerControl_StopFailed + "\n\n" + ex,
            Properties.Resources.VideoFilePlayerControl_Stop,
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    void btnReset_Click(object sender, EventArgs e) {
      if (player == null || !player.IsInitialized) return;
      try {
        player.SeekStart();
      }
      catch (Exception ex) {
        MessageBox.Show(Properties.Resources.VideoFilePlayerControl_SeekStartFailed + "\n\n" + ex,
            Properties.Resources.VideoFilePlayerControl_SeekStart,
            MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    IContainer components;
    Button btnStart;
    Button btnStop;
    Button btnReset;

    /// <summary>
    /// Lays out three 54×23 buttons 60 pixels apart in a 180×29 control and wires each button's
    /// Click to its handler.
    /// </summary>
    void InitializeComponent() {
      this.btnStart = new System.Windows.Forms.Button();
      this.btnStop = new System.Windows.Forms.Button();
      this.btnReset = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // btnStart
      // 
      this.btnStart.Location = new System.Drawing.Point(3, 3);
      this.btnStart.Name = "btnStart";
      this.btnStart.Size = new System.Drawing.Size(54, 23);
      this.btnStart.TabIndex = 4;
      this.btnStart.Text = "Play";
      this.btnStart.UseVisualStyleBackColor = true;
      this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
      // 
      // btnStop
      // 
      this.btnStop.Location = new System.Drawing.Point(63, 3);
      this.btnStop.Name = "btnStop";
      this.btnStop.Size = new System.Drawing.Size(54, 23);
      this.btnStop.TabIndex = 4;
      this.btnStop.Text = "Pause";
      this.btnStop.UseVisualStyleBackColor = true;
      this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
      // 
      // btnReset
      // 
      this.btnReset.Location = new System.Drawing.Point(123, 3);
      this.btnReset.Name = "btnReset";
      this.btnReset.Size = new System.Drawing.Size(54, 23);
      this.btnReset.TabIndex = 5;
      this.btnReset.Text = "Reset";
      this.btnReset.UseVisualStyleBackColor = true;
      this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
      // 
      // VideoFilePlayerControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnReset);
      this.Controls.Add(this.btnStop);
      this.Controls.Add(this.btnStart);
      this.Name = "VideoFilePlayerControl";
      this.Size = new System.Drawing.Size(180, 29);
      this.ResumeLayout(false);

    }
  }
}
