using System.Drawing;
using System.Drawing.Drawing2D;
using SoltaNor.Types.Base;

namespace SoltaNor.Types.Imaging
{
    public static class ColorTools
    {
        /// <summary>
        /// A grey bitmap of the matrix: each byte is a grey level.
        /// </summary>
        public static Bitmap BitmapFromMatrix(Matrix<byte> matrix)
        {
            return new RGBImage(matrix, matrix, matrix).ToBitmap();
        }

        /// <summary>
        /// Fills the rectangle with a gradient from left to right through the colours, evenly
        /// spaced.
        /// </summary>
        public static void DrawGradient(Graphics g, RectangleF rect, Color[] colors)
        {
            if (rect.Width <= 0 || rect.Height <= 0) return;
            if (colors.Length == 1)
            {
                using (Brush solid = new SolidBrush(colors[0]))
                    g.FillRectangle(solid, rect);
                return;
            }
            // The brush is a little wider than the rectangle, so its first colour does not wrap
            // around onto the left edge.
            RectangleF brushRect = new RectangleF(rect.X - 1, rect.Y, rect.Width + 2, rect.Height);
            using (LinearGradientBrush brush = new LinearGradientBrush(brushRect, colors[0],
                colors[colors.Length - 1], LinearGradientMode.Horizontal))
            {
                ColorBlend blend = new ColorBlend(colors.Length);
                for (int i = 0; i < colors.Length; i++)
                    blend.Positions[i] = (float)i / (colors.Length - 1);
                blend.Colors = colors;
                brush.InterpolationColors = blend;
                g.FillRectangle(brush, rect);
            }
        }
    }
}
