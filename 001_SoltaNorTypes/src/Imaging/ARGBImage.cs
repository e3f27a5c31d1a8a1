using System.Drawing;
using SoltaNor.Types.Base;

namespace SoltaNor.Types.Imaging
{
    /// <summary>
    /// An RGBImage with an alpha plane A (255 = opaque).
    /// </summary>
    public class ARGBImage : RGBImage
    {
        private readonly Matrix<byte> a;

        public ARGBImage(Bitmap bitmap) : this(ReadPixels(bitmap), bitmap.Width, bitmap.Height) { }

        public ARGBImage(Matrix<byte> a, Matrix<byte> r, Matrix<byte> g, Matrix<byte> b) : base(r, g, b)
        {
            this.a = a;
        }

        public ARGBImage(int width, int height, byte init) : base(width, height, init)
        {
            a = new Matrix<byte>(width, height, init);
        }

        private ARGBImage(byte[] pixels, int width, int height) : base(pixels, width, height)
        {
            a = new Matrix<byte>(width, height);
            byte[,] ad = a;
            for (int y = 0, i = 3; y < height; y++)
                for (int x = 0; x < width; x++, i += 4)
                    ad[x, y] = pixels[i];
        }

        public Matrix<byte> A
        {
            get { return a; }
        }

        /// <summary>
        /// The plane named "A", "R", "G" or "B".
        /// </summary>
        public override Matrix<byte> this[string channel]
        {
            get { return channel == "A" ? a : base[channel]; }
        }

        public override Bitmap ToBitmap()
        {
            return ToBitmap(a);
        }
    }
}
