/*
 * Rescales a byte matrix, an RGB image or an ARGB image to the width and height given on its
 * ports, using one of four methods. Work picks a branch from the source port's supported data type
 * and resamples each channel separately through CalculateResult. It then reassembles the channels,
 * or sends a not-set token when nothing was produced. CalculateResult rejects non-positive sizes
 * and dispatches on the method. Nearest-neighbour, bilinear and cubic map each result pixel back
 * to a source position, while Direct maps each source pixel forward.
 */
using System;
using System.Linq;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;

namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NResampling), "GetNodeInfo")]
    public class NResampling : VisualNode
    {
        #region Constants

        private const int DEF_WIDTH = 256;
        private const int DEF_HEIGHT = 256;
        private const Method DEF_METHOD = Method.NearestNeighbor;

        /// <summary>
        /// Direct writes source pixels forward into the result. The other three sample the source
        /// at each result pixel from 1, 2x2 and 4x4 source pixels respectively.
        /// </summary>
        public enum Method
        {
            Direct,
            NearestNeighbor,
            Bilinear,
            Cubic
        }

        #endregion

        private readonly InPort widthIP;
        private readonly InPort heightIP;
        private readonly InPort methodIP;
        private readonly InPort sourceIP;
        private readonly OutPort resultOP;

        #region Static Methods

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Resources.NResampling_Caption, 
                Resources.Group_Imaging, 
                Resources.NResampling_Description);
        }

        #endregion

        public NResampling() 
            : base(true, false)
        {
            widthIP = new InPort(this, "width", typeof(int));
            heightIP = new InPort(this, "height", typeof(int));
            methodIP = new InPort(this, "method", typeof(Method));
            sourceIP = new InPort(this, "source", 
                typeof(ARGBImage), typeof(RGBImage), typeof(Matrix<byte>));
            resultOP = new OutPort(this, "result", sourceIP);

            AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            
            widthIP.UpdateToken(new Token(DEF_WIDTH));
            heightIP.UpdateToken(new Token(DEF_HEIGHT));
            methodIP.UpdateToken(new Token(DEF_METHOD));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            widthIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            heightIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
        }

        public override void Work(TokenSet ts)
        {
            TokenState frameState = ts.MinTokenState;
            Token sourceToken = ts[sourceIP];
            Token widthToken = ts[widthIP];
            Token heightToken = ts[heightIP];
            Token methodTOken = ts[methodIP];

            bool updated = false;
            // Only a positive minimum state for the set is resampled; any other state leaves
            // updated false and ends in a not-set token.
            if (frameState > 0)
            {
                // Daten der Portverbindungen in typisierter Form holen
                int width = widthToken.GetValue(DEF_WIDTH);
                int height = heightToken.GetValue(DEF_HEIGHT);
                Method m = methodTOken.GetValue(DEF_METHOD);

                // The branch is chosen from sourceIP.SupportedDataType rather than by testing the
                // token value's type.
                if (sourceIP.SupportedDataType == typeof(Matrix<byte>))
                {
                    Matrix<byte> source = sourceToken.GetValue<Matrix<byte>>(null);
                    if (source != null)
                    {
                        Matrix<byte> result = CalculateResult(source, width, height, m);
                        // Null only when width or height is not positive.
                        if (result != null)
                        {
                            resultOP.UpdateToken(result, frameState,
                                ts.StreamOfSet, ts.IndexOfSet);
                            updated = true;
                        }
                    }
                }
                else if (sourceIP.SupportedDataType == typeof(RGBImage))
                {
                    RGBImage src = sourceToken.GetValue<RGBImage>(null);
                    if (src != null)
                    {
                        // All channels are resampled with the same size and method, so either all
                        // results are null or none is.
                        Matrix<byte> r = CalculateResult(src["R"], width, height, m);
                        Matrix<byte> g = CalculateResult(src["G"], width, height, m);
                        Matrix<byte> b = CalculateResult(src["B"], width, height, m);

                        if (r != null && g != null && b != null)
                        {
                            resultOP.UpdateToken(new RGBImage(r, g, b), frameState,
                                ts.StreamOfSet, ts.IndexOfSet);
                            updated = true;
                        }
                    }
                }
                else if (sourceIP.SupportedDataType == typeof(ARGBImage))
                {
                    ARGBImage src = sourceToken.GetValue<ARGBImage>(null);
                    if (src != null)
                    {
                        // Times the four channel resamplings; the elapsed milliseconds are traced
                        // once the image has been sent.
                        System.Diagnostics.Stopwatch w = new System.Diagnostics.Stopwatch();
                        w.Start();
                        
                        Matrix<byte> a = CalculateResult(src["A"], width, height, m);
                        Matrix<byte> r = CalculateResult(src["R"], width, height, m);
                        Matrix<byte> g = CalculateResult(src["G"], width, height, m);
                        Matrix<byte> b = CalculateResult(src["B"], width, height, m);

                        w.Stop();
                        
                        // a shares its width and height with r, g and b, so it is null exactly
                        // when they are.
                        if (r != null && g != null && b != null)
                        {
                            resultOP.UpdateToken(new ARGBImage(a, r, g, b), frameState,
                                ts.StreamOfSet, ts.IndexOfSet);
                            updated = true;

                            this.TraceInfo(0, "Verbrauchte Zeit {0}", w.ElapsedMilliseconds);
                        }
                    }
                }
            }

            // A bad state, a null source, an unmatched type and a non-positive size all end here
            // alike.
            if (!updated)
                resultOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }

        #region Calculate Methods

        private static Matrix<byte> CalculateResult(Matrix<byte> source,
            int width, int height, Method method)
        {
            // A zero or negative size yields null, which Work turns into a not-set output.
            if (width <= 0 || height <= 0)
                return null;

            // The result starts at 0, so pixels a method never writes stay 0, and an unknown
            // method value leaves the whole result at 0.
            Matrix<byte> result = new Matrix<byte>(width, height, 0);
            switch (method)
            {
                case Method.Direct:
                    CalculateDirect(source, result);
                    break;
                case Method.NearestNeighbor:
                    CalculateNearestNeighbor(source, result);
                    break;
                case Method.Bilinear:
                    CalculateBilinear(source, result);
                    break;
                case Method.Cubic:
                    CalculateCubic(source, result);
                    break;
            }

            return result;
        }

        private unsafe static void CalculateDirect(Matrix<byte> source, Matrix<byte> result)
        {
            int ws = source.Width;
            int hs = source.Height;
            int wr = result.Width;
            int hr = result.Height;
            // Scale factors are result size over source size; for example, 256/128 gives 2.
            float fx = (float) wr / ws;
            float fy = (float) hr / hs;

            byte[,] vsrc = (byte[,]) source;
            byte[,] vres = (byte[,]) result;

            // Zeilen kopieren
            int[] accessX = new int[ws];
            // Each source column is mapped forward once; with fx = 2, source column 3 lands on
            // result column 6. When enlarging, result columns in between are never written and
            // stay 0. When shrinking, several source pixels land on one result pixel and the last
            // one written remains.
            for (int x = 0; x < ws; ++x)
                accessX[x] = (int) Math.Floor(x*fx);

            // Die weniger zugriffsintensive Schleife wird als innere Schleife konfiguriert
            for (int y = 0; y < hs; ++y)
            {
                int ry = (int) Math.Floor(y*fy);
                for (int x = 0; x < ws; ++x)
                {
                    vres[accessX[x], ry] = vsrc[x, y];
                }
            }
        }

        private unsafe static void CalculateNearestNeighbor(Matrix<byte> source, Matrix<byte> result)
        {
            int ws = source.Width;
            int hs = source.Height;
            int wr = result.Width;
            int hr = result.Height;
            float fx = (float) wr/ws;
            float fy = (float) hr/hs;

            byte[,] vsrc = (byte[,]) source;
            byte[,] vres = (byte[,]) result;

            // Zeilen kopieren
            int[] accessX = new int[wr];
            // Each result column reads source column floor(x / fx). For example, 100 source
            // columns scaled to 256 give fx = 2.56, and result column 255 reads column 99.
            for (int x = 0; x < wr; ++x)
                accessX[x] = (int) Math.Floor((x/fx));

            // Die weniger zugriffsintensive Schleife wird als innere Schleife konfiguriert
            for (int y = 0; y < hr; ++y)
            {
                // The source row is computed once per result row, and the precomputed column
                // lookups are reused for every row.
                int iy = (int) Math.Floor((y/fy));

                for (int x = 0; x < wr; ++x)
                    vres[x, y] = vsrc[accessX[x], iy];
            }
        }

        private unsafe static byte SavePixel(byte[,] src, int x, int y, int w, int h)
        {
            // Clamps both coordinates into the image, so neighbours past an edge repeat the edge
            // pixel; x = -1 reads column 0 and x = w reads column w-1.
            return src[Math.Min(Math.Max(0, x), w - 1), Math.Min(Math.Max(0, y), h - 1)];
        }

        private unsafe static void CalculateBilinear(Matrix<byte> source, Matrix<byte> result)
        {
            int ws = source.Width;
            int hs = source.Height;
            int wr = result.Width;
            int hr = result.Height;
            float fx = (float) wr / ws;
            float fy = (float) hr / hs;

            byte[,] vsrc = (byte[,]) source;
            byte[,] vres = (byte[,]) result;

            // Zeilen kopieren
            KernelDescriptorPart[] accessX = new KernelDescriptorPart[wr];
            int i;
            float f;
            for (i = 0; i < wr; ++i)
            {
                f = (i / fx);
                // f is the source column at or left of the sample, and d is how far the sample
                // lies past it. Columns outside the source are marked -1 and skipped in the row
                // loop.
                accessX[i].f = (int) Math.Floor(f);
                if (accessX[i].f < 0 || accessX[i].f >= ws)
                    accessX[i].f = -1;
                accessX[i].d = f - accessX[i].f;
            }

            KernelDescriptorPart ky = new KernelDescriptorPart();
            for (i = 0; i < hr; ++i)
            {
                f = (i/fy);

                ky.f = (int) Math.Floor(f);
                // Result rows that map outside the source are skipped and stay 0.
                if (ky.f < 0 || ky.f >= hs)
                    continue;
                ky.d = f - ky.f;

                // Die innere Schleife sorgt bei geringem Unterschied für extrem gute
                // Cacheffekte und hohe Geschwindigkeit. Vorberechnungseffekte von
                // Koordinaten werden daher bewusst verworfen!!
                for (int j=0; j < wr; ++j)
                {
                    KernelDescriptorPart kx = accessX[j];
                    if (kx.f < 0)
                        continue;

                    // c1 and c2 blend the two neighbouring columns in rows ky.f and ky.f+1, and c
                    // blends those two by the row fraction. For example, with 2 source columns and
                    // 4 result columns, fx = 2, so result column 1 has f = 0 and d = 0.5 and takes
                    // the mean of columns 0 and 1.
                    float c1 = (1 - kx.d)*SavePixel(vsrc, kx.f, ky.f, ws, hs) + kx.d*SavePixel(vsrc, kx.f+1, ky.f, ws, hs);
                    float c2 = (1 - kx.d)*SavePixel(vsrc, kx.f, ky.f+1, ws, hs) + kx.d*SavePixel(vsrc, kx.f+1, ky.f+1, ws, hs);
                    float c  = (1 - ky.d)*c1 + ky.d * c2;
                    // The weights are non-negative and sum to 1, so c stays within 0..255, and the
                    // cast truncates any fraction.
                    vres[j, i] = (byte) c;
                }
            }
        }

        /// <summary>
        /// A precomputed sample position: f is the floored source index, or -1 when out of range,
        /// and d is the fractional offset past it.
        /// </summary>
        private struct KernelDescriptorPart
        {
            public int f;
            public float d;
        }

        private static float CubicConv(float d, float f0, float f1, float f2, float f3)
        {
            // A cubic through four equally spaced samples that returns f1 at d = 0 and f2 at d =
            // 1. For example, samples 0, 10, 20 and 30 give 15 at d = 0.5.
            return (-f0 + f1 - f2 + f3)*(float) Math.Pow(d, 3) +
                   (2*f0 - 2*f1 + f2 - f3) * (float)Math.Pow(d, 2) +
                   (-f0 + f2) * d +
                   f1;
        }

        private unsafe static void CalculateCubic(Matrix<byte> source, Matrix<byte> result)
        {
            int ws = source.Width;
            int hs = source.Height;
            int wr = result.Width;
            int hr = result.Height;
            float fx = (float)wr / ws;
            float fy = (float)hr / hs;

            byte[,] vsrc = (byte[,])source;
            byte[,] vres = (byte[,])result;

            // Zeilen kopieren
            KernelDescriptorPart[] accessX = new KernelDescriptorPart[wr];
            int i;
            float f;
            for (i = 0; i < wr; ++i)
            {
                f = (i / fx);
                accessX[i].f = (int)Math.Floor(f);
                if (accessX[i].f < 0 || accessX[i].f >= ws)
                    accessX[i].f = -1;
                accessX[i].d = f - accessX[i].f;
            }

            KernelDescriptorPart ky = new KernelDescriptorPart();
            for (i = 0; i < hr; ++i)
            {
                f = (i / fy);

                ky.f = (int)Math.Floor(f);
                if (ky.f < 0 || ky.f >= hs)
                    continue;
                ky.d = f - ky.f;

                // Die innere Schleife sorgt bei geringem Unterschied für extrem gute
                // Cacheffekte und hohe Geschwindigkeit. Vorberechnungseffekte von
                // Koordinaten werden daher bewusst verworfen!!
                for (int j = 0; j < wr; ++j)
                {
                    KernelDescriptorPart kx = accessX[j];
                    if (kx.f < 0)
                        continue;

                    // Four horizontal interpolations cover rows ky.f-1 to ky.f+2 over columns
                    // kx.f-1 to kx.f+2, clamped at the edges by SavePixel. One vertical
                    // interpolation of c1..c4 follows.
                    float c1 = CubicConv(kx.d,
                        SavePixel(vsrc, kx.f-1, ky.f-1, ws, hs), SavePixel(vsrc, kx.f, ky.f-1, ws, hs),
                        SavePixel(vsrc, kx.f+1, ky.f-1, ws, hs), SavePixel(vsrc, kx.f+2, ky.f-1, ws, hs));
                    float c2 = CubicConv(kx.d,
                        SavePixel(vsrc, kx.f-1, ky.f, ws, hs), SavePixel(vsrc, kx.f, ky.f, ws, hs),
                        SavePixel(vsrc, kx.f+1, ky.f, ws, hs), SavePixel(vsrc, kx.f+2, ky.f, ws, hs));
                    float c3 = CubicConv(kx.d,
                        SavePixel(vsrc, kx.f-1, ky.f+1, ws, hs), SavePixel(vsrc, kx.f, ky.f+1, ws, hs),
                        SavePixel(vsrc, kx.f+1, ky.f+1, ws, hs), SavePixel(vsrc, kx.f+2, ky.f+1, ws, hs));
                    float c4 = CubicConv(kx.d,
                        SavePixel(vsrc, kx.f-1, ky.f+2, ws, hs), SavePixel(vsrc, kx.f, ky.f+2, ws, hs),
                        SavePixel(vsrc, kx.f+1, ky.f+2, ws, hs), SavePixel(vsrc, kx.f+2, ky.f+2, ws, hs));
                    
                    float c = CubicConv(ky.d, c1, c2, c3, c4);

                    // The cubic can leave 0..255 near sharp edges; samples 255, 0, 0 and 0 give
                    // about -32 at d = 0.5. The value is therefore clamped before the byte cast.
                    vres[j, i] = (byte) Math.Min(Math.Max(c, 0f), 255f);
                }
            }
        }

        #endregion
    }
}
