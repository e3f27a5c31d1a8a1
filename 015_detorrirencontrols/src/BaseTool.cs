/*
 * Gives a do-nothing ITool with the default cursor, so subclasses override only the mouse and
 * paint hooks they need.
 */
using System.Windows.Forms;
using System.Drawing;

namespace de.torriren.controls
{
    public class BaseTool : ITool
    {

        public BaseTool(Command command)
        {
            Command = command;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Builds a new Command from the text, description and image, so each tool made this way
        /// gets its own command.
        /// </summary>
        public BaseTool(string text, string description, Image image)
            : this(new Command(text, description, image))
        { }

        public Command Command { get; protected set; }
        public Cursor Cursor { get; protected set; }

        /// <summary>
        /// Empty by default and leaves refreshView unchanged, so no redraw is requested.
        /// </summary>
        public virtual void NotifyMouseDown(ZoomPictureBox box, Point point, MouseButtons buttons, ref bool refreshView)
        { }

        public virtual void NotifyMouseMove(ZoomPictureBox box, Point point, Point downPoint, Point delta, MouseButtons buttons, ref bool refreshView)
        { }

        public virtual void NotifyMouseUp(ZoomPictureBox box, Point point, Point downPoint, MouseButtons buttons, ref bool refreshView)
        { }

        public virtual void PaintPermanentOverlay(ZoomPictureBox box, Graphics g)
        { }

        public virtual void PaintOverlay(ZoomPictureBox box, Graphics g)
        { }
    }
}
