// Stands in for Emgu CV's Image and IImage (Emgu CV is not served here): the pixels live in a
// managed array Data[row, column, channel]; Ptr is a handle that CvInvoke turns back into the image.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public interface IImage
    {
        IntPtr Ptr { get; }
        int Width { get; }
        int Height { get; }
        Size Size { get; }
        Type TypeOfColor { get; }
        Type TypeOfDepth { get; }
    }

    /// <summary>What CvInvoke reads and writes of an image: all values in Data's order, as doubles.</summary>
    internal interface IPixels
    {
        int Rows { get; }
        int Cols { get; }
        int Channels { get; }
        TypeCode Depth { get; }
        double[] Read();
        void Write(double[] values);
    }

    /// <summary>
    /// Unlike Emgu CV's Image, which is disposable and keeps its pixels behind native memory, this
    /// class has no Dispose; the finalizer only frees the handle.
    /// </summary>
    public class Image<TColor, TDepth> : IImage, IPixels
        where TColor : ColorType, new()
        where TDepth : new()
    {
        private readonly TDepth[,,] data;
        private GCHandle handle;

        public Image(int width, int height)
        {
            data = new TDepth[height, width, new TColor().Values.Length];
            // A weak handle: it leads back to this image while anything holds the image.
            handle = GCHandle.Alloc(this, GCHandleType.Weak);
        }

        public Image(Size size) : this(size.Width, size.Height) { }

        ~Image()
        {
            if (handle.IsAllocated)
                handle.Free();
        }

        /// <summary>
        /// Ptr is the address of a GCHandle to this managed image, which Handles.Image turns back
        /// into the image. In Emgu CV it points to a native image header instead, so native OpenCV
        /// code cannot read this one.
        /// </summary>
        public IntPtr Ptr { get { return GCHandle.ToIntPtr(handle); } }
        public TDepth[,,] Data { get { return data; } }
        public int Width { get { return data.GetLength(1); } }
        public int Height { get { return data.GetLength(0); } }
        public Size Size { get { return new Size(Width, Height); } }
        public Type TypeOfColor { get { return typeof(TColor); } }
        public Type TypeOfDepth { get { return typeof(TDepth); } }

        /// <summary>The same colour type and size, every value converted by <paramref name="converter"/>.</summary>
        public Image<TColor, TOther> Convert<TOther>(Converter<TDepth, TOther> converter) where TOther : new()
        {
            Image<TColor, TOther> res = new Image<TColor, TOther>(Width, Height);
            TOther[,,] d = res.Data;
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    for (int c = 0; c < d.GetLength(2); c++)
                        d[y, x, c] = converter(data[y, x, c]);
            return res;
        }

        /// <summary>2-D discrete Fourier transform of each channel, real spectra packed in the image's size.</summary>
        public Image<TColor, TDepth> DFT(CV_DXT type)
        {
            return PerChannel(p => Spectrum.Dft(p, Height, Width, ((int)type & 1) != 0, ((int)type & 2) != 0));
        }

        /// <summary>2-D discrete cosine transform (orthonormal) of each channel, or its inverse.</summary>
        public Image<TColor, TDepth> DCT(CV_DCT_TYPE type)
        {
            return PerChannel(p => Spectrum.Dct(p, Height, Width, type == CV_DCT_TYPE.CV_DXT_INVERSE));
        }

        private Image<TColor, TDepth> PerChannel(Func<double[], double[]> f)
        {
            int n = Width * Height, ch = data.GetLength(2);
            double[] all = ((IPixels)this).Read();
            double[] plane = new double[n];
            for (int c = 0; c < ch; c++)
            {
                for (int i = 0; i < n; i++) plane[i] = all[i * ch + c];
                double[] r = f(plane);
                for (int i = 0; i < n; i++) all[i * ch + c] = r[i];
            }
            Image<TColor, TDepth> res = new Image<TColor, TDepth>(Width, Height);
            ((IPixels)res).Write(all);
            return res;
        }

        int IPixels.Rows { get { return Height; } }
        int IPixels.Cols { get { return Width; } }
        int IPixels.Channels { get { return data.GetLength(2); } }
        TypeCode IPixels.Depth { get { return Type.GetTypeCode(typeof(TDepth)); } }

        double[] IPixels.Read()
        {
            int n = data.Length;
            double[] r = new double[n];
            switch (Type.GetTypeCode(typeof(TDepth)))
            {
                case TypeCode.Byte:
                    byte[] b = new byte[n];
                    Buffer.BlockCopy(data, 0, b, 0, n);
                    for (int i = 0; i < n; i++) r[i] = b[i];
                    break;
                case TypeCode.SByte:
                    sbyte[] s = new sbyte[n];
                    Buffer.BlockCopy(data, 0, s, 0, n);
                    for (int i = 0; i < n; i++) r[i] = s[i];
                    break;
                case TypeCode.Single:
                    float[] f = new float[n];
                    Buffer.BlockCopy(data, 0, f, 0, n * 4);
                    for (int i = 0; i < n; i++) r[i] = f[i];
                    break;
                default:
                    Buffer.BlockCopy(data, 0, r, 0, n * 8);
                    break;
            }
            return r;
        }

        /// <summary>Integer depths are rounded and saturated, as the library's pixel arithmetic does.</summary>
        void IPixels.Write(double[] v)
        {
            int n = data.Length;
            switch (Type.GetTypeCode(typeof(TDepth)))
            {
                case TypeCode.Byte:
                    byte[] b = new byte[n];
                    for (int i = 0; i < n; i++) b[i] = (byte)Saturate(v[i], 0, 255);
                    Buffer.BlockCopy(b, 0, data, 0, n);
                    break;
                case TypeCode.SByte:
                    sbyte[] s = new sbyte[n];
                    for (int i = 0; i < n; i++) s[i] = (sbyte)Saturate(v[i], -128, 127);
                    Buffer.BlockCopy(s, 0, data, 0, n);
                    break;
                case TypeCode.Single:
                    float[] f = new float[n];
                    for (int i = 0; i < n; i++) f[i] = (float)v[i];
                    Buffer.BlockCopy(f, 0, data, 0, n * 4);
                    break;
                default:
                    Buffer.BlockCopy(v, 0, data, 0, n * 8);
                    break;
            }
        }

        private static double Saturate(double v, double min, double max)
        {
            v = Math.Round(v);
            return v < min ? min : v > max ? max : v;
        }
    }
}
