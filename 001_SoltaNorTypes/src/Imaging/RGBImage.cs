using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SoltaNor.Types.Base;

namespace SoltaNor.Types.Imaging
{
    /// <summary>
    /// A colour image as three byte planes R, G and B, each indexed [x, y].
    /// </summary>
    public class RGBImage
    {
        private readonly Matrix<byte> r, g, b;

        public RGBImage(Bitmap bitmap) : this(ReadPixels(bitmap), bitmap.Width, bitmap.Height) { }

        public RGBImage(Matrix<byte> r, Matrix<byte> g, Matrix<byte> b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public RGBImage(int width, int height, byte init)
            : this(new Matrix<byte>(width, height, init), new Matrix<byte>(width, height, init),
                   new Matrix<byte>(width, height, init)) { }

        /// <summary>
        /// Takes R, G and B from pixels, four bytes B, G, R, A per pixel, row by row.
        /// </summary>
        protected RGBImage(byte[] pixels, int width, int height) : this(width, height, 0)
        {
            byte[,] rd = r, gd = g, bd = b;
            for (int y = 0, i = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++, i += 4)
                {
                    bd[x, y] = pixels[i];
                    gd[x, y] = pixels[i + 1];
                    rd[x, y] = pixels[i + 2];
                }
            }
        }

        public Matrix<byte> R
        {
            get { return r; }
        }

        public Matrix<byte> G
        {
            get { return g; }
        }

        public Matrix<byte> B
        {
            get { return b; }
        }

        /// <summary>
        /// The plane named "R", "G" or "B".
        /// </summary>
        public virtual Matrix<byte> this[string channel]
        {
            get
            {
                switch (channel)
                {
                    case "R": return r;
                    case "G": return g;
                    case "B": return b;
                    default: throw new ArgumentException("No channel " + channel, "channel");
                }
            }
        }

        public virtual Bitmap ToBitmap()
        {
            return ToBitmap(null);
        }

        /// <summary>
        /// Builds a 24 bit bitmap, or a 32 bit one with the given alpha plane.
        /// </summary>
        protected Bitmap ToBitmap(Matrix<byte> alpha)
        {
            int width = r.Width, height = r.Height, bpp = alpha == null ? 3 : 4;
            Bitmap bitmap = new Bitmap(width, height,
                alpha == null ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb);
            BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.WriteOnly, bitmap.PixelFormat);
            byte[,] rd = r, gd = g, bl = b, ad = alpha;
            byte[] row = new byte[width * bpp];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0, i = 0; x < width; x++, i += bpp)
                {
                    row[i] = bl[x, y];
                    row[i + 1] = gd[x, y];
                    row[i + 2] = rd[x, y];
                    if (ad != null) row[i + 3] = ad[x, y];
                }
                Marshal.Copy(row, 0, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), row.Length);
            }
            bitmap.UnlockBits(bd);
            return bitmap;
        }

        /// <summary>
        /// The bitmap's pixels as four bytes B, G, R, A each, row by row.
        /// </summary>
        protected static byte[] ReadPixels(Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            BitmapData bd = bitmap.LockBits(new Rectangle(0, 0, width, height),
                ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), pixels, y * width * 4, width * 4);
            bitmap.UnlockBits(bd);
            return pixels;
        }
    }
}
