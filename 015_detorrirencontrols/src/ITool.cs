/*
 * Defines what a tool exposes: its command, its cursor, mouse notifications that take a
 * ZoomPictureBox, and two overlay paint hooks.
 */
using System.Drawing;
using System.Windows.Forms;

namespace de.torriren.controls
{
    public delegate void ViewChangeHandler(float zoom, Point center);

    public interface ITool
    {
        Command Command { get; }

        Cursor Cursor { get; }

        /// <summary>
        /// Implementations set refreshView to true to request a redraw, as BaseSelectTool does
        /// while dragging.
        /// </summary>
        void NotifyMouseDown(ZoomPictureBox box, Point point, MouseButtons buttons, ref bool refreshView);

        void NotifyMouseMove(ZoomPictureBox box, Point point, Point downPoint, Point delta, MouseButtons buttons, ref bool refreshView);

        void NotifyMouseUp(ZoomPictureBox box, Point point, Point downPoint, MouseButtons buttons, ref bool refreshView);

        void PaintPermanentOverlay(ZoomPictureBox box, Graphics g);

        void PaintOverlay(ZoomPictureBox box, Graphics g);
    }

}
