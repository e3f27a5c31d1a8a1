/*
 * Paints a dot at one of 36 points on a circle around the control's centre. A 50 ms WinForms timer
 * advances the step and invalidates, and OnPaint derives the position from the step alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.Examples
{
    /// <summary>
    /// A demo animation: a dot circling the middle of the control, one step every 50 ms while
    /// AnimationEnabled is set; otherwise it stands still.
    /// </summary>
    public class Animation : Control
    {
        const int Steps = 36;

        readonly Timer timer = new Timer();
        int step;

        public Animation()
        {
            // Double buffering keeps each repaint from flickering; ResizeRedraw repaints on resize
            // so the circle follows the new centre.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            timer.Interval = 50;
            timer.Tick += delegate(object sender, EventArgs e)
            {
                // Wraps 35 back to 0, so step stays in 0..35 and each step turns the dot 10
                // degrees.
                step = (step + 1) % Steps;
                Invalidate();
            };
        }

        public bool AnimationEnabled
        {
            get { return timer.Enabled; }
            set { timer.Enabled = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            // A third of the shorter side. At 300 x 150 the radius is 50 and the dot radius 12.5;
            // the dot radius never drops below 2 pixels.
            float radius = Math.Min(ClientSize.Width, ClientSize.Height) / 3f;
            double angle = 2 * Math.PI * step / Steps;
            float x = ClientSize.Width / 2f + (float)(radius * Math.Cos(angle));
            float y = ClientSize.Height / 2f + (float)(radius * Math.Sin(angle));
            float dot = Math.Max(radius / 4, 2);
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.FillEllipse(brush, x - dot, y - dot, 2 * dot, 2 * dot);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
