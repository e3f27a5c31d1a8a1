/*
 * Measures how uniform each pixel's neighbourhood is, for a grey byte matrix or an RGB image. In
 * the default mode each result pixel is the mean absolute difference between the centre and the
 * pixels of its window. In binary mode each result pixel is 255 when every pixel in the window
 * equals the centre, and 0 otherwise. Work reads radius and binary from their ports, dispatches on
 * the runtime type of the source, and passes the source token's stream and index on with the
 * result.
 */
using System;
using System.Linq;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof (NHomogeneity), "GetNodeInfo")]
    public class NHomogeneity : VisualNode
    {
        #region Constants

        private const int DEF_RADIUS = 1;
        private const bool DEF_BINARY = false;

        #endregion

        private readonly InPort radiusIP;
        private readonly InPort binaryIP;
        private readonly InPort srcIP;
        private readonly OutPort resOP;

        #region Static Methods

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                "Homogenität",
                Properties.Resources.Group_Imaging,
                "Testet die Ähnlichkeit von Nachbarpixels.");
        }

        #endregion

        public NHomogeneity()
            : base(true, false)
        {
            radiusIP = new InPort(this, "radius", typeof (int));
            binaryIP = new InPort(this, "binary", typeof (bool));
            srcIP = new InPort(this, "source", typeof (RGBImage), typeof (Matrix<byte>));
            resOP = new OutPort(this, "result", typeof (Matrix<byte>));

            AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            radiusIP.UpdateToken(new Token(DEF_RADIUS));
            binaryIP.UpdateToken(new Token(DEF_BINARY));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            radiusIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            binaryIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
        }

        public override void Work(TokenSet ts)
        {
            // A minimum token state of 0 for the set is passed on as a not-set result carrying the
            // source's stream and index.
            TokenState ftState = ts.MinTokenState;
            Token srcToken = ts[srcIP];
            if (ftState != 0)
            {
                Token radiusToken = ts[radiusIP];
                int radius = radiusToken.GetValue(DEF_RADIUS);
                bool binary = ts[binaryIP].GetValue(DEF_BINARY);

                object src = srcToken.Value;
                // A null source leaves the output untouched; a value of any other type is sent on
                // as a null token.
                if (src != null)
                {
                    if (src is RGBImage)
                    {
                        resOP.UpdateToken(CalculateResult((RGBImage) src, radius, binary),
                            ftState, srcToken.Stream, srcToken.Index);
                    }
                    else
                        if (src is Matrix<byte>)
                        {
                            resOP.UpdateToken(CalculateResult((Matrix<byte>) src, radius, binary),
                                ftState, srcToken.Stream, srcToken.Index);
                        }
                        else
                            resOP.UpdateToken(null, srcToken.Stream, srcToken.Index);
                }
            }
            else
                resOP.UpdateTokenNotSet(srcToken.Stream, srcToken.Index);
        }

        /// <summary>
        /// Each pixel combines the three channel results. Binary mode ANDs their 0/255 values, so
        /// the result is 255 only if all channels are uniform. The default mode averages the three
        /// differences; for example, 30, 0 and 0 give 10.
        /// </summary>
        private static unsafe Matrix<byte> CalculateResult(RGBImage source,
            int radius, bool binary)
        {
            int w = source.R.Width;
            int h = source.R.Height;
            Matrix<byte> result = new Matrix<byte>(w, h, 0);

            byte[,] res = (byte[,])result;
            byte[,] src = (byte[,])source.R;
            byte[,] src2 = (byte[,])source.G;
            byte[,] src3 = (byte[,])source.B;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    res[x, y] = binary
                        ? (byte)(CalculatePixelBinary(src, w, h, x, y, radius) & CalculatePixelBinary(src2, w, h, x, y, radius) & CalculatePixelBinary(src3, w, h, x, y, radius))
                        : (byte)((CalculatePixel(src, w, h, x, y, radius) + CalculatePixel(src2, w, h, x, y, radius) + CalculatePixel(src3, w, h, x, y, radius)) / 3);
                }
            }

            return result;
        }

        private static unsafe Matrix<byte> CalculateResult(Matrix<byte> source,
            int radius, bool binary)
        {
            int w = source.Width;
            int h = source.Height;
            Matrix<byte> result = new Matrix<byte>(w, h, 0);

            byte[,] res = (byte[,]) result;
            byte[,] src = (byte[,]) source;
            // The mode test sits outside the loops, so each pixel runs only one branch.
            if (binary)
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                        res[x, y] = CalculatePixelBinary(src, w, h, x, y, radius);
                }
            }
            else
            {
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        byte r = CalculatePixel(src, w, h, x, y, radius);
                        res[x, y] = r;
                    }
                }
            }

            return result;
        }

        private static unsafe byte CalculatePixel(byte[,] src, int w, int h,
            int x, int y, int radius)
        {
            float middle = src[x, y];
            float sum = 0;

            // The upper bounds are exclusive, so the window spans x-radius up to x+radius-1,
            // clipped to the image. For example, radius 1 at x=5 covers columns 4 and 5, and at
            // x=0 only column 0. Rows are handled the same way.
            int left = Math.Max(x - radius, 0);
            int right = Math.Min(x + radius, w);
            int top = Math.Max(y - radius, 0);
            int bottom = Math.Min(y + radius, h);

            for (int j = top; j < bottom; ++j)
            {
                for (int i = left; i < right; ++i)
                    sum += Math.Abs(middle-src[i, j]);
            }

            // Dividing by the window's pixel count gives the mean. For radius 1 or more the centre
            // lies in the window and adds 0. For example, centre 10 with window values 10, 14, 10
            // and 18 gives (0+4+0+8)/4 = 3.
            int fac = (right - left) * (bottom - top);
            return (byte) (sum/fac);
        }

        private static unsafe byte CalculatePixelBinary(byte[,] src, int w, int h, 
            int x, int y, int radius)
        {
            // Uses the same clipped window as CalculatePixel, but compares each pixel for exact
            // equality with the centre.
            byte start = src[x, y];
            bool gleich = true;

            int left = Math.Max(x - radius, 0);
            int right = Math.Min(x + radius, w);
            int top = Math.Max(y - radius, 0);
            int bottom = Math.Min(y + radius, h);

            for (int j = top; j < bottom; ++j)
            {
                for (int i = left; i < right; ++i)
                {
                    if (src[i, j] != start)
                    {
                        gleich = false;
                        break;
                    }
                }
                // One mismatch already decides the result, so both loops stop at the first
                // differing pixel.
                if (!gleich)
                    break;
            }

            // A window with no pixels, as with radius 0, also yields 255.
            return gleich ? (byte)255 : (byte)0;
        }
    }
}
