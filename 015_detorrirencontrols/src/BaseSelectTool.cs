/*
 * Implements a rubber-band selection tool. A left-button press records the start point, and each
 * move while the button is held stores the current point and requests a redraw. Release ends the
 * drag and calls the subclass's FinishInteraction. During the drag, PaintOverlay draws the
 * rectangle spanned by the two points, normalized by ControlTools.CalcRectangle so that a drag in
 * any direction works.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace de.torriren.controls
{
    public abstract class BaseSelectTool : BaseTool
    {
        public BaseSelectTool(string text, string description, Image image)
            : base(text, description, image)
        {
            Initialize();
        }

        public BaseSelectTool(Command command)
            : base(command)
        {
            Initialize();
        }

        /// <summary>
        /// Runs after the base constructor has set the default cursor, so the crosshair replaces
        /// it.
        /// </summary>
        private void Initialize()
        {
            Cursor = Cursors.Cross;
        }

        public bool IsMouseDown { get; protected set; }

        public Point MouseDownPoint { get; protected set; }

        public Point MousePoint { get; protected set; }

        public MouseButtons MouseButton { get; protected set; }

        public override void PaintOverlay(ZoomPictureBox box, Graphics g)
        {
            if (!IsMouseDown) return;
            Pen white = new Pen(Brushes.White);
            Pen black = new Pen(Brushes.Black);
            black.DashStyle = DashStyle.Dot;
            Rectangle r = MouseRectangle;
            // The dotted black line is drawn over a solid white one, so the gaps between the dots
            // show white and the outline has two tones.
            g.DrawRectangle(white, r);
            g.DrawRectangle(black, r);
        }

        public virtual Rectangle BuildSelectRectangle()
        {
            return ControlTools.CalcRectangle(MousePoint, MouseDownPoint);
        }

        protected abstract void FinishInteraction(ZoomPictureBox box);

        public override void NotifyMouseDown(ZoomPictureBox box, Point point, MouseButtons buttons, ref bool refreshView)
        {
            // Any button is recorded here, but only the left one starts a drag. Both points start
            // equal, so the first rectangle has zero size.
            MouseButton = buttons;
            if (buttons == MouseButtons.Left)
            {
                IsMouseDown = true;
                MouseDownPoint = point;
                MousePoint = point;
            }
        }

        public override void NotifyMouseMove(ZoomPictureBox box, Point point, Point downPoint, Point delta, MouseButtons buttons, ref bool refreshView)
        {
            if (IsMouseDown)
            {
                refreshView = true;
                MousePoint = point;
            }
        }

        public override void NotifyMouseUp(ZoomPictureBox box, Point point, Point downPoint, MouseButtons buttons, ref bool refreshView)
        {
            if (IsMouseDown)
            {
                // This is cleared before FinishInteraction runs, so the overlay is no longer
                // painted. MousePoint still holds the last move position, not the release point.
                IsMouseDown = false;
                FinishInteraction(box);
            }
        }

        public Rectangle MouseRectangle
        {
            get { return ControlTools.CalcRectangle(MousePoint, MouseDownPoint); }
        }
    }
}
