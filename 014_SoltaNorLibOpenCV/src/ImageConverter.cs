/*
 * Registers, once per process, a set of converters with DataTypeTools so that Emgu CV images can
 * be turned into this library's Matrix, RGBImage and ARGBImage types and back, and so that Emgu
 * images can switch between byte and float depth. Every converter answers CheckSupport(to, from)
 * for one exact type pair or a family of pairs, and then does the element-wise copy in
 * DoConversion. All but the two depth converters check the runtime type again in DoConversion and
 * throw NotSupportedException on a mismatch. The node classes below call Initialize from their
 * static constructors, so registration is complete before the first of them is constructed. Byte
 * and float pixel values are mapped onto each other as 0..255 against 0..1.
 */
using SoltaNor.Core;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Base;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Holds the registration entry point and the private converter classes; its only shared state
    /// is the init flag.
    /// </summary>
    internal static class ImageConverter
    {
        /// <summary>
        /// Becomes true only after the last RegisterTypeConverter call has returned, so every later
        /// Initialize call returns at once and nothing is registered twice.
        /// </summary>
        private static bool init;

        /// <summary>
        /// Registers twelve converters as six pairs, one converter for each direction of a pair;
        /// the order of registration carries no dependency between pairs.
        /// </summary>
        internal static void Initialize()
        {
            if (init) return;

            // Grau-Bilder in Matrix<byte/float> und umgekehrt
            DataTypeTools.RegisterTypeConverter(new GrayImageToMatrixConverter<byte>());
            DataTypeTools.RegisterTypeConverter(new MatrixToGrayImageConverter<byte>());
            // The float instances reuse the generic code. Mixed depths such as Image<Gray,float>
            // to Matrix<byte> fall outside the generic pair because T must be the same on both
            // sides, so they need the dedicated pair registered last.
            DataTypeTools.RegisterTypeConverter(new GrayImageToMatrixConverter<float>());
            DataTypeTools.RegisterTypeConverter(new MatrixToGrayImageConverter<float>());

            // Bgr und RGB
            DataTypeTools.RegisterTypeConverter(new BgrImageToRGBImageConverter());
            DataTypeTools.RegisterTypeConverter(new RGBImageToBgrImageConverter());

            // Bgra und ARGB
            DataTypeTools.RegisterTypeConverter(new BgraImageToARGBImageConverter());
            DataTypeTools.RegisterTypeConverter(new ARGBImageToBgraImageConverter());

            // Byte - Single
            DataTypeTools.RegisterTypeConverter(new ByteToSingleConverter());
            DataTypeTools.RegisterTypeConverter(new SingleToByteConverter());

            // spezfisiche Skalar- bzw 2D-Matrix-Typen
            DataTypeTools.RegisterTypeConverter(new GraySingleToMatrixByteConverter());
            DataTypeTools.RegisterTypeConverter(new MatrixByteToGraySingleConverter());


            // Set after all registrations; if one of them throws, init stays false and the next
            // call starts registering again from the first converter.
            init = true;
        }

        #region GrayImageToMatrix/MatrixToGrayImage Konvertierung
        /// <summary>
        /// Alle Byte oder float Grauwertbilder Image&lt;Gray,Tg&gt;
        /// in Matrix&lt;Tm&gt; Konvertierung
        /// </summary>
        private class GrayImageToMatrixConverter<T> :
            ITypeConverter where T :new()
        {
            /// <summary>
            /// Accepts only the closed type Image&lt;Gray,T&gt; as source and Matrix&lt;T&gt; as
            /// target; note that the target type is the first parameter.
            /// </summary>
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Emgu.CV.Image<Emgu.CV.Gray, T>) &&
                    to == typeof(Matrix<T>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Comparing GetType() for equality rejects derived types even when they would be
            /// assignable, and a null o throws NullReferenceException before the comparison
            /// completes.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Emgu.CV.Image<Emgu.CV.Gray, T>) ||
                    to != typeof(Matrix<T>))
                    throw new System.NotSupportedException();

                Emgu.CV.Image<Emgu.CV.Gray, T> image = (Emgu.CV.Image<Emgu.CV.Gray, T>)o;
                int height = image.Height;
                int width = image.Width;
                // Emgu's Data array is indexed [row, column, channel], so a 640x480 image has Data
                // of 480 by 640 by 1, while mData below is 640 by 480.
                T[,,] imageData = image.Data;
                T[,] mData = new T[width, height]; // Falsch herum, Indizierung wird in Matrix Ctor ggetauscht.

                // Copies the single gray channel 0 so that mData[x, y] holds the pixel of column x
                // and row y.
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                        mData[x, y] = imageData[y, x, 0];
                }
                // MatrixToGrayImageConverter reads a matrix's array with the same [x, y] indexing,
                // so passing the result through both converters gives back the same pixel values.
                return new Matrix<T>(mData);
            }
         }

        private class MatrixToGrayImageConverter<T> :
            ITypeConverter where T:new()
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Matrix<T>) &&
                    to == typeof(Emgu.CV.Image<Emgu.CV.Gray, T>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Builds a new gray image of the matrix's Width by Height and copies every element
            /// into it; the runtime type of o must be exactly Matrix&lt;T&gt;.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Matrix<T>) ||
                    to != typeof(Emgu.CV.Image<Emgu.CV.Gray, T>))
                    throw new System.NotSupportedException();

                Matrix<T> m = (Matrix<T>)o;
                // The cast to T[,] goes through Matrix's explicit conversion operator and yields
                // data indexed [x, y], as written by GrayImageToMatrixConverter.
                T[,] mData = (T[,])m;
                int height = m.Height;
                int width = m.Width;

                // Emgu's Image constructor takes width first, so a matrix of Width 640 and Height
                // 480 gives a 640x480 image whose Data is 480 by 640 by 1.
                Emgu.CV.Image<Emgu.CV.Gray, T> image =
                    new Emgu.CV.Image<Emgu.CV.Gray, T>(width, height);

                T[,,] imageData = image.Data;

                // Inverse of the read loop in GrayImageToMatrixConverter: element [x, y] goes to
                // row y, column x, channel 0.
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                        imageData[y, x, 0] = mData[x, y];
                }

                return image;
            }
        }
        #endregion

        /// <summary>
        /// Konvertierung von Grau Bild&lt;Single&gt; in Matrix&lt;Byte&gt;
        /// </summary>
        private class GraySingleToMatrixByteConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Emgu.CV.Image<Emgu.CV.Gray, float>) &&
                    to == typeof(Matrix<byte>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Maps float intensities in 0..1 onto bytes 0..255. Each value is clamped first and
            /// then scaled, and the cast truncates: 0.5 becomes 127 (127.5 cut down), 1.0 becomes
            /// 255, -0.3 becomes 0 and 2.0 becomes 255.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Emgu.CV.Image<Emgu.CV.Gray, float>) ||
                    to != typeof(Matrix<byte>))
                    throw new System.NotSupportedException();

                Emgu.CV.Image<Emgu.CV.Gray, float> image = (Emgu.CV.Image<Emgu.CV.Gray, float>)o;
                int height = image.Height;
                int width = image.Width;
                float[, ,] imageData = image.Data;
                byte[,] mData = new byte[width, height];
                // Falsch herum, Indizierung wird in Matrix Ctor gewechselt.

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        float val = imageData[y, x, 0];
                        // Clamping before the multiply keeps the product within 0..255; without it
                        // 1.5 would give 382.5, which lies outside the byte range of the cast.
                        if (val < 0) val = 0;
                        if (val > 1) val = 1;

                        mData[x, y] = (byte)(val * 255);
                    }
                }

                return new Matrix<byte>(mData);
            }
        }

        /// <summary>
        /// Konvertierung von Matrix&lt;Byte&gt; in Grau Bild&lt;Single&gt;
        /// </summary>
        private class MatrixByteToGraySingleConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Matrix<byte>) &&
                    to == typeof(Emgu.CV.Image<Emgu.CV.Gray, float>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Inverse scaling of GraySingleToMatrixByteConverter: each byte is divided by 255f, so
            /// 0 becomes 0.0, 255 becomes 1.0 and 51 becomes 0.2. The image size comes from the
            /// matrix's Width and Height.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Matrix<byte>) ||
                    to != typeof(Emgu.CV.Image<Emgu.CV.Gray, float>))
                    throw new System.NotSupportedException();

                Matrix<byte> m = (Matrix<byte>)o;
                byte[,] mData = (byte[,])m;
                int height = m.Height;
                int width = m.Width;

                Emgu.CV.Image<Emgu.CV.Gray, float> image =
                    new Emgu.CV.Image<Emgu.CV.Gray, float>(width, height);

                float[, ,] imageData = image.Data;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                        imageData[y, x, 0] = (float)mData[x, y] / 255f;
                }

                return image;
            }
        }

        #region Bgr/RGBImage/Converion
        private class BgrImageToRGBImageConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Emgu.CV.Image<Emgu.CV.Bgr, byte>) &&
                    to == typeof(RGBImage))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Splits the interleaved three-channel Emgu image into three separate byte matrices.
            /// Emgu keeps a Bgr pixel as blue, green, red at Data channel indices 0, 1 and 2, so
            /// index 2 feeds the R plane and index 0 the B plane. The RGBImage constructor then
            /// receives the planes in the order R, G, B.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Emgu.CV.Image<Emgu.CV.Bgr, byte>) ||
                    to != typeof(RGBImage))
                    throw new System.NotSupportedException();

                Emgu.CV.Image<Emgu.CV.Bgr, byte> image = (Emgu.CV.Image<Emgu.CV.Bgr, byte>)o;
                int height = image.Height;
                int width = image.Width;
                byte[, ,] imageData = image.Data;

                byte[,] mR = new byte[width, height]; // Falsch herum, Indizierung wird in Matrix Ctor getauscht.
                byte[,] mG = new byte[width, height];
                byte[,] mB = new byte[width, height];

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        mB[x, y] = imageData[y, x, 0];
                        mG[x, y] = imageData[y, x, 1];
                        mR[x, y] = imageData[y, x, 2];
                    }
                }
                return new RGBImage(new Matrix<byte>(mR), new Matrix<byte>(mG), new Matrix<byte>(mB));
            }
        }

        private class RGBImageToBgrImageConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(RGBImage) &&
                    to == typeof(Emgu.CV.Image<Emgu.CV.Bgr, byte>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Reverse of the split above: it reads the planes by name through the RGBImage indexer
            /// and interleaves them into a new Bgr image.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(RGBImage) ||
                    to != typeof(Emgu.CV.Image<Emgu.CV.Bgr, byte>))
                    throw new System.NotSupportedException();

                RGBImage rgb = (RGBImage)o;
                byte[,] mR = (byte[,])rgb["R"];
                byte[,] mG = (byte[,])rgb["G"];
                byte[,] mB = (byte[,])rgb["B"];
                // Width and height come from the R plane only, so the G and B arrays must be at
                // least that large, or the copy loop throws IndexOutOfRangeException.
                int height = rgb["R"].Height;
                int width = rgb["R"].Width;

                Emgu.CV.Image<Emgu.CV.Bgr, byte> image =
                    new Emgu.CV.Image<Emgu.CV.Bgr, byte>(width, height);

                byte[, ,] imageData = image.Data;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Channel 0 gets blue and channel 2 gets red, the same order
                        // BgrImageToRGBImageConverter reads them in, so a round trip keeps every
                        // channel in place.
                        imageData[y, x, 0] = mB[x, y];
                        imageData[y, x, 1] = mG[x, y];
                        imageData[y, x, 2] = mR[x, y];
                    }
                }
                return image;
            }
        }

        private class BgraImageToARGBImageConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(Emgu.CV.Image<Emgu.CV.Bgra, byte>) &&
                    to == typeof(ARGBImage))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// The same split as for Bgr, plus alpha from Data channel index 3. The ARGBImage
            /// constructor gets the planes as A, R, G, B, which differs from the B, G, R, A storage
            /// order of the source.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(Emgu.CV.Image<Emgu.CV.Bgra, byte>) ||
                    to != typeof(ARGBImage))
                    throw new System.NotSupportedException();

                Emgu.CV.Image<Emgu.CV.Bgra, byte> image = (Emgu.CV.Image<Emgu.CV.Bgra, byte>)o;
                int height = image.Height;
                int width = image.Width;
                byte[, ,] imageData = image.Data;

                byte[,] mR = new byte[width, height];
                byte[,] mG = new byte[width, height];
                byte[,] mB = new byte[width, height];
                byte[,] mA = new byte[width, height];

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        mB[x, y] = imageData[y, x, 0];
                        mG[x, y] = imageData[y, x, 1];
                        mR[x, y] = imageData[y, x, 2];
                        mA[x, y] = imageData[y, x, 3];
                    }
                }
                return new ARGBImage(new Matrix<byte>(mA), new Matrix<byte>(mR), new Matrix<byte>(mG), new Matrix<byte>(mB));
            }
        }

        private class ARGBImageToBgraImageConverter : ITypeConverter
        {
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from == typeof(ARGBImage) &&
                    to == typeof(Emgu.CV.Image<Emgu.CV.Bgra, byte>))
                    return true;
                else
                    return false;
            }

            /// <summary>
            /// Interleaves the four named planes back into B, G, R, A order. As with RGBImage, the
            /// size is taken from the R plane alone, so A, G and B must match it.
            /// </summary>
            public object DoConversion(object o, System.Type to)
            {
                if (o.GetType() != typeof(ARGBImage) ||
                    to != typeof(Emgu.CV.Image<Emgu.CV.Bgra, byte>))
                    throw new System.NotSupportedException();

                ARGBImage argb = (ARGBImage)o;
                byte[,] mA = (byte[,])argb["A"];
                byte[,] mR = (byte[,])argb["R"];
                byte[,] mG = (byte[,])argb["G"];
                byte[,] mB = (byte[,])argb["B"];
                int height = argb["R"].Height;
                int width = argb["R"].Width;

                Emgu.CV.Image<Emgu.CV.Bgra, byte> image =
                    new Emgu.CV.Image<Emgu.CV.Bgra, byte>(width, height);

                byte[, ,] imageData = image.Data;

                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        imageData[y, x, 0] = mB[x, y];
                        imageData[y, x, 1] = mG[x, y];
                        imageData[y, x, 2] = mR[x, y];
                        imageData[y, x, 3] = mA[x, y];
                    }
                }
                return image;
            }
        }

        #endregion

        #region Byte<->Single Konvertierungen
        /// <summary>
        /// Konvertierung von Image&lt;T,Byte&gt; nach Image&lt;T,Single&gt; 
        /// wobei T Gray/Bgr/Bgra/Hls/Hsv/Lab/Luv/Xyz/Ycc sein kann
        /// </summary>
        private class ByteToSingleConverter : ITypeConverter
        {
            /// <summary>
            /// Accepts any pair of closed Image&lt;,&gt; types whose colour argument derives from
            /// ColorType and is identical on both sides, with byte depth on the source and float
            /// depth on the target. For example, Image&lt;Hsv,byte&gt; to Image&lt;Hsv,float&gt; is
            /// accepted, and Image&lt;Hsv,byte&gt; to Image&lt;Bgr,float&gt; is rejected.
            /// </summary>
            public bool CheckSupport(System.Type to, System.Type from)
            {
                // IsGenericType is tested first because GetGenericTypeDefinition throws
                // InvalidOperationException on a non-generic type.
                if (from.IsGenericType && from.GetGenericTypeDefinition() == typeof(Emgu.CV.Image<,>) &&
                    to.IsGenericType && to.GetGenericTypeDefinition() == typeof(Emgu.CV.Image<,>))
                {
                    System.Type[] args = from.GetGenericArguments();

                    // The colour type must derive from ColorType, and the source depth must be
                    // exactly byte.
                    if (args[0].IsSubclassOf(typeof(Emgu.CV.ColorType)) &&
                        args[1] == typeof(byte))
                    {
                        System.Type[] argsOut = to.GetGenericArguments();
                        if (argsOut[0] == args[0] &&
                            argsOut[1] == typeof(float))
                            return true;
                    }
                }
                return false;
            }

            public object DoConversion(object o, System.Type to)
            {
                // Only the target's colour argument is read and the source is not checked again,
                // so o must already be the byte image of that colour type or the cast in the
                // matching branch throws InvalidCastException. A colour type not listed in the
                // nine branches ends at the final NotSupportedException.
                System.Type t = to.GetGenericArguments()[0];

                #region Gray
                // Each branch casts to the closed type so that the generic Convert<float> call
                // binds at compile time, and passes the per-element Convert delegate defined
                // below.
                if (t == typeof(Emgu.CV.Gray))
                    return ((Emgu.CV.Image<Emgu.CV.Gray, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Bgr
                if (t == typeof(Emgu.CV.Bgr))
                    return ((Emgu.CV.Image<Emgu.CV.Bgr, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Bgra
                if (t == typeof(Emgu.CV.Bgra))
                    return ((Emgu.CV.Image<Emgu.CV.Bgra, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Hls
                if (t == typeof(Emgu.CV.Hls))
                    return ((Emgu.CV.Image<Emgu.CV.Hls, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Hsv
                if (t == typeof(Emgu.CV.Hsv))
                    return ((Emgu.CV.Image<Emgu.CV.Hsv, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Lab
                if (t == typeof(Emgu.CV.Lab))
                    return ((Emgu.CV.Image<Emgu.CV.Lab, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Luv
                if (t == typeof(Emgu.CV.Luv))
                    return ((Emgu.CV.Image<Emgu.CV.Luv, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Xyz
                if (t == typeof(Emgu.CV.Xyz))
                    return ((Emgu.CV.Image<Emgu.CV.Xyz, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                #region Ycc
                if (t == typeof(Emgu.CV.Ycc))
                    return ((Emgu.CV.Image<Emgu.CV.Ycc, byte>)o).Convert<float>(new System.Converter<byte, float>(Convert));
                #endregion

                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Scales 0..255 into 0..1; 255 gives 1.0 and 128 gives about 0.502.
            /// </summary>
            private static float Convert(byte value)
            {
                return (float)value / 255;
            }
        }

        /// <summary>
        /// Konvertierung von Image&lt;T,Single&gt; nachImage&lt;T,Byte&gt; 
        /// wobei T Gray/Bgr/Bgra/Hls/Hsv/Lab/Luv/Xyz/Ycc sein kann
        /// </summary>
        private class SingleToByteConverter : ITypeConverter
        {
            /// <summary>
            /// Mirror of ByteToSingleConverter.CheckSupport with float as the source depth and byte
            /// as the target depth; the colour arguments must still be identical.
            /// </summary>
            public bool CheckSupport(System.Type to, System.Type from)
            {
                if (from.IsGenericType && from.GetGenericTypeDefinition() == typeof(Emgu.CV.Image<,>) &&
                    to.IsGenericType && to.GetGenericTypeDefinition() == typeof(Emgu.CV.Image<,>))
                {
                    System.Type[] args = from.GetGenericArguments();

                    if (args[0].IsSubclassOf(typeof(Emgu.CV.ColorType)) &&
                        args[1] == typeof(float))
                    {
                        System.Type[] argsOut = to.GetGenericArguments();
                        if (argsOut[0] == args[0] &&
                            argsOut[1] == typeof(byte))
                            return true;
                    }
                }
                return false;
            }

            public object DoConversion(object o, System.Type to)
            {
                // Dispatches on the target colour type in the same way as ByteToSingleConverter;
                // each branch sends every channel value of the float image through the clamping
                // Convert below.
                System.Type t = to.GetGenericArguments()[0];

                #region Gray
                if (t == typeof(Emgu.CV.Gray))
                    return ((Emgu.CV.Image<Emgu.CV.Gray, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Bgr
                if (t == typeof(Emgu.CV.Bgr))
                    return ((Emgu.CV.Image<Emgu.CV.Bgr, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Bgra
                if (t == typeof(Emgu.CV.Bgra))
                    return ((Emgu.CV.Image<Emgu.CV.Bgra, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Hls
                if (t == typeof(Emgu.CV.Hls))
                    return ((Emgu.CV.Image<Emgu.CV.Hls, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Hsv
                if (t == typeof(Emgu.CV.Hsv))
                    return ((Emgu.CV.Image<Emgu.CV.Hsv, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Lab
                if (t == typeof(Emgu.CV.Lab))
                    return ((Emgu.CV.Image<Emgu.CV.Lab, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Luv
                if (t == typeof(Emgu.CV.Luv))
                    return ((Emgu.CV.Image<Emgu.CV.Luv, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Xyz
                if (t == typeof(Emgu.CV.Xyz))
                    return ((Emgu.CV.Image<Emgu.CV.Xyz, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                #region Ycc
                if (t == typeof(Emgu.CV.Ycc))
                    return ((Emgu.CV.Image<Emgu.CV.Ycc, float>)o).Convert<byte>(new System.Converter<float, byte>(Convert));
                #endregion

                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Clamps to 0..1, then scales and truncates: 0.999 gives 254 (254.745 cut down), 1.0
            /// and anything above it give 255, and negative values give 0.
            /// </summary>
            private static byte Convert(float value)
            {
                if (value > 1)
                    value = 1;
                if (value < 0)
                    value = 0;
                return (byte)(value * 255);
            }
        }
        #endregion

    }
}
