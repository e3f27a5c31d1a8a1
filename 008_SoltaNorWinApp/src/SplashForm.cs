/*
 * Displays a borderless, topmost splash window that waits, then fades out and closes itself. Two
 * timers run in sequence: the wait timer fires once, switches itself off and starts the fade
 * timer, which lowers Opacity on each tick until it reaches zero. Callers can show status text
 * with ShowMessage while startup work runs, and clicking the form skips the rest of the wait.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    public class SplashForm : Form
    {
        #region fields

        private IContainer components;
        private Timer timer;
        private Timer timerFade;
        private Label lblMessage;

        private int fadeTime = 2000;

        #endregion

        #region statics
        public static SplashForm ShowSplashForm(int time, int fadeTime, int fadeInterval, bool startTimer)
        {
            SplashForm form = new SplashForm(startTimer);
            form.Time = time;
            form.FadeTime = fadeTime;
            form.FadeInterval = fadeInterval;
            form.Show();

            return form;
        }
        #endregion

        #region ctor
        public SplashForm(bool startTimer)
        {
            this.InitializeComponent();
            // Overrides the Enabled = true set in InitializeComponent. With false, the wait only
            // starts once StartCloseTimer is called.
            this.timer.Enabled = startTimer;
        }
        #endregion

        #region events

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timerFade.Enabled = true;
            this.timer.Enabled = false;
        }
        #endregion

        #region properties
        public int FadeInterval
        {
            get { return this.timerFade.Interval; }
            set { this.timerFade.Interval = value; }
        }

        public int FadeTime
        {
            get { return this.fadeTime; }
            set { this.fadeTime = value; }
        }

        public int Time
        {
            get { return this.timer.Interval; }
            set { this.timer.Interval = value; }
        }
        #endregion

        #region methods

        public void StartCloseTimer()
        {
            this.timer.Enabled = true;
        }

        public void ShowMessage(string message)
        {
            this.lblMessage.Text = message;

            // Pumps pending messages so the new text is painted even while the caller keeps the UI
            // thread busy.
            Application.DoEvents();
        }

        private void timerFade_Tick(object sender, EventArgs e)
        {
            // Each tick removes Interval/fadeTime of full opacity, so the fade lasts about
            // fadeTime ms. With the defaults, 25 / 2000 = 0.0125 per tick, which takes 80 ticks.
            this.Opacity -= (double)this.timerFade.Interval / (double)this.fadeTime;

            // Form.Opacity clamps values below zero to zero, so an overshooting last step still
            // meets this exact test.
            if (Opacity == 0)
            {
                this.timerFade.Enabled = false;
                Close();
            }
        }

        private void SplashForm_Click(object sender, EventArgs e)
        {
            this.timer_Tick(sender, e);
        }

        #endregion

        #region designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashForm));
            this.timer = new Timer(this.components);
            this.timerFade = new Timer(this.components);
            this.lblMessage = new Label();
            this.SuspendLayout();
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 2500;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // 
            // timerFade
            // 
            this.timerFade.Interval = 25;
            this.timerFade.Tick += new EventHandler(this.timerFade_Tick);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.BackColor = Color.FromArgb(212, 255, 255, 255);
            this.lblMessage.ForeColor = Color.Black;
            this.lblMessage.Location = new Point(0, 233);
            this.lblMessage.Margin = new Padding(0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Padding = new Padding(10, 0, 10, 0);
            this.lblMessage.Size = new Size(392, 19);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Splashform";
            this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // SplashForm
            // 
            this.BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            this.BackgroundImageLayout = ImageLayout.None;
            this.ClientSize = new Size(392, 266);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SplashForm";
            this.TopMost = true;
            this.Click += new EventHandler(this.SplashForm_Click);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
