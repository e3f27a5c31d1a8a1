/*
 * Normalizes two corner points into a rectangle. For example, (10,5) and (4,8) give X=4, Y=5,
 * width 6 and height 3.
 */
using System.Drawing;

namespace de.torriren.controls
{
    public class ControlTools
    {
        public static Rectangle CalcRectangle(Point p1, Point p2)
        {
            Point min = new Point(System.Math.Min(p1.X, p2.X), System.Math.Min(p1.Y, p2.Y));
            Point max = new Point(System.Math.Max(p1.X, p2.X), System.Math.Max(p1.Y, p2.Y));
            return new Rectangle(min.X, min.Y, max.X - min.X, max.Y - min.Y);
        }
    }
}
