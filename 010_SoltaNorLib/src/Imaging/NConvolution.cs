/*
 * Convolves a byte matrix, or each channel of an RGB or ARGB image on its own, with an optional
 * float kernel and emits a result of the same type. Work chooses the branch from the source port's
 * supported data type. Without a kernel the source passes through unchanged, and a NotSet source
 * gives a NotSet result. CalculateResult handles interior pixels, where the whole kernel fits, in
 * one loop that normalises once for the whole kernel. It then calls CalcPixel for each border
 * pixel, which normalises again using only the kernel cells that land inside the image.
 */
using System.Drawing.Imaging;

using SoltaNor.Core;
using SoltaNor.Model;

using SoltaNor.Ext.Visual;

using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;


namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NConvolution), "GetNodeInfo")]
    public class NConvolution : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Properties.Resources.NConvolution_Caption,
                Properties.Resources.Group_Imaging,
                Properties.Resources.NConvolution_Description);
        }

        #region Ports

        private readonly InPort kernelIP;
        private readonly InPort sourceIP;

        private readonly OutPort resultOP;

        #endregion

        /// <summary>
        /// The kernel port is optional, so an unconfigured node still forwards its source. The
        /// result port is built from sourceIP rather than from a fixed type, and Work emits the
        /// same type it read.
        /// </summary>
        public NConvolution()
            : base(true, false)
        {
            // 'kernel'
            kernelIP = new InPort(this, "kernel", typeof(Matrix<float>)) { IsMandatory = false };
            // 'source'
            sourceIP = new InPort(this, "source",
                typeof(ARGBImage), typeof(RGBImage), typeof(Matrix<byte>));

            // 'result'
            resultOP = new OutPort(this, "result", sourceIP);
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            kernelIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        public override void Work(TokenSet ts)
        {
            // A computed result carries the set's minimum token state, while a pass-through keeps
            // the source token's own state.
            TokenState tsTokenState = ts.MinTokenState;
            Token sourceToken = ts[sourceIP];

            // Only the source state is checked here; an absent kernel is handled below by the null
            // check on the kernel value.
            if (sourceToken.State == TokenState.NotSet)
            {
                resultOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                return;
            }

            Matrix<float> kernel = ts[kernelIP].GetValue<Matrix<float>>(null);

            // The source port's supported data type decides which concrete type the token holds.
            // If no branch matches, no token is emitted at all.
            if (sourceIP.SupportedDataType == typeof(Matrix<byte>))
            {
                Matrix<byte> source = sourceToken.GetValue<Matrix<byte>>(null);

                if (kernel != null && source != null)
                {
                    resultOP.UpdateToken(
                        CalculateResult(source, kernel),
                        tsTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else if (source != null)
                {
                    resultOP.UpdateToken(source,
                        sourceToken.State,
                        ts.StreamOfSet, ts.IndexOfSet);
                }
                else
                {
                    resultOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
            }
            else if (sourceIP.SupportedDataType == typeof(RGBImage))
            {
                RGBImage source = sourceToken.GetValue<RGBImage>(null);

                if (kernel != null && source != null)
                {
                    // Each colour channel is convolved separately with the same kernel, and the
                    // three results are recombined into a new image.
                    resultOP.UpdateToken(new RGBImage(
                        CalculateResult(source["R"], kernel),
                        CalculateResult(source["G"], kernel),
                        CalculateResult(source["B"], kernel)),
                        tsTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else if (source != null)
                {
                    resultOP.UpdateToken(source,
                        sourceToken.State,
                        ts.StreamOfSet, ts.IndexOfSet);
                }
                else
                {
                    resultOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
            }
            else if (sourceIP.SupportedDataType == typeof(ARGBImage))
            {
                ARGBImage source = sourceToken.GetValue<ARGBImage>(null);

                if (kernel != null && source != null)
                {
                    // Alpha is convolved exactly like the colour channels.
                    resultOP.UpdateToken(new ARGBImage(
                        CalculateResult(source["A"], kernel),
                        CalculateResult(source["R"], kernel),
                        CalculateResult(source["G"], kernel),
                        CalculateResult(source["B"], kernel)),
                        tsTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else if (source != null)
                {
                    resultOP.UpdateToken(source,
                        sourceToken.State,
                        ts.StreamOfSet, ts.IndexOfSet);
                }
                else
                {
                    resultOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
            }
        }

        /// <summary>
        /// Correlates source with kernel without mirroring it, anchored at (Width/2, Height/2), and
        /// maps each weighted sum into 0..255. A sum ranges from -negSum*255 to posSum*255, so
        /// dividing by 255, adding negSum and scaling by 1/(posSum+negSum) lands it in 0..1. For a
        /// 3x3 kernel of 1/9 each, convert is 1 and the result is the plain mean. For [-1 0 1],
        /// convert is 0.5, and a flat area gives (0+1)*0.5*255 = 127.5, stored as 127.
        /// </summary>
        private Matrix<byte> CalculateResult(Matrix<byte> source, Matrix<float> kernel)
        {
            int srcWidth = source.Width;
            int srcHeight = source.Height;

            int krnWidth = kernel.Width;
            int krnHeight = kernel.Height;

            // Anchor of the kernel: 1 for width 3 and 2 for width 4, so an even kernel reaches two
            // cells left of the pixel but only one to the right.
            int krnMX = krnWidth / 2;
            int krnMY = krnHeight / 2;

            Matrix<byte> result = new Matrix<byte>(srcWidth, srcHeight, 0);

            // The converted arrays are indexed [x, y], with the first index running along the
            // width for both image and kernel.
            byte[,] src = source;
            byte[,] res = result;
            float[,] krn = kernel;

            float kernelSum = 0;

            // Summierung aller positiven und negativen Elemente existiert,
            // nur als Einzelschritt um die Rechenzeit dafür zu sparen.
            float posSum = 0;
            // negSum holds the magnitude of the negative weights, so it is never below zero.
            float negSum = 0;
            float el;
            // Umrechnung von aufsummierten Pixelwerten auf einen Bereich von -1 bis +1
            float convert;
            float sum;

            for (int j = 0; j < krnHeight; ++j)
            {
                for (int i = 0; i < krnWidth; ++i)
                {
                    el = krn[i, j];
                    kernelSum += el;
                    if (el > 0)
                    {
                        posSum += el;
                    }
                    if (el < 0)
                    {
                        negSum -= el;
                    }
                }
            }

            // If every weight is zero, both sums stay 0 and convert falls back to 1 to avoid
            // dividing by zero.
            convert = (posSum + negSum) > 0
                ? +1f / (posSum + negSum) : +1f;

            int fxMin = krnMX;
            // The interior is where the whole kernel fits. For width 10 and kernel width 3, fxMin
            // is 1 and fxMax is 9, so x runs from 1 to 8.
            int fxMax = srcWidth - (krnWidth - krnMX - 1);

            int fyMin = krnMY;
            int fyMax = srcHeight - (krnHeight - krnMY - 1);

            for (int y = fyMin; y < fyMax; ++y)
            {
                for (int x = fxMin; x < fxMax; ++x)
                {
                    sum = 0;
                    for (int fy = 0; fy < krnHeight; ++fy)
                    {
                        for (int fx = 0; fx < krnWidth; ++fx)
                        {
                            sum += krn[fx, fy] * src[x + fx - krnMX, y + fy - krnMY];
                        }
                    }
                    // Shift the sum by the negative weight mass and scale it to 0..1, then back to
                    // 0..255.
                    sum /= 255f;
                    sum = (sum + negSum) * convert;
                    sum *= 255f;

                    if (sum > 255f) sum = 255f;
                    if (sum < 0) sum = 0;

                    // The cast truncates, so 127.5 becomes 127.
                    res[x, y] = (byte)sum;
                }
            }

            // The border pass covers the left and right columns over the full height, then the top
            // and bottom rows for interior columns only. Each border pixel is therefore computed
            // exactly once.
            for (int y = 0; y < srcHeight; ++y)
            {
                for (int x = 0; x < fxMin; ++x)
                {
                    CalcPixel(src, res, krn,
                        srcWidth, srcHeight,
                        krnWidth, krnHeight, krnMX, krnMY,
                        x, y);
                }
                // (srcWidth - krnWidth + fxMin) + 1 equals fxMax, the first column the interior
                // loop left out.
                for (int x = (srcWidth - krnWidth + fxMin) + 1; x < srcWidth; ++x)
                {
                    CalcPixel(src, res, krn,
                        srcWidth, srcHeight,
                        krnWidth, krnHeight, krnMX, krnMY,
                        x, y);
                }
            }

            for (int x = fxMin; x < (srcWidth - krnWidth + fxMin) + 1; ++x)
            {
                for (int y = 0; y < fyMin; ++y)
                {
                    CalcPixel(src, res, krn,
                        srcWidth, srcHeight,
                        krnWidth, krnHeight, krnMX, krnMY,
                        x, y);
                }
                for (int y = (srcHeight - krnHeight + fyMin) + 1; y < srcHeight; ++y)
                {
                    CalcPixel(src, res, krn,
                        srcWidth, srcHeight,
                        krnWidth, krnHeight, krnMX, krnMY,
                        x, y);
                }
            }

            return result;
        }

        /// <summary>
        /// Computes one border pixel. Only kernel cells that fall inside the image contribute, and
        /// posSum and negSum are summed over those cells alone, so the mapping to 0..1 is rescaled
        /// to the partial kernel. For a 3x3 kernel of 1/9 at a corner, four cells remain, posSum is
        /// 4/9 and convert is 9/4. The pixel then comes out as the mean of those four pixels.
        /// </summary>
        private static void CalcPixel(
            byte[,] src, byte[,] res, float[,] krn,
            int srcW, int srcH, int krnW, int krnH, int krnMX, int krnMY,
            int px, int py)
        {
            int x, y;
            float posSum =0;
            float negSum = 0;
            float kernelSum = 0;
            float sum = 0;
            float el;
            float convert;

            for (int j = 0; j < krnH; ++j)
            {
                y = j - krnMY + py;
                if (y >= 0 && y < srcH)
                {
                    for (int i = 0; i < krnW; ++i)
                    {
                        x = i - krnMX + px;
                        if (x >= 0 && x < srcW)
                        {
                            el = krn[i, j];

                            kernelSum += el;
                            if (el > 0)
                            {
                                posSum += el;
                            }
                            if (el < 0)
                            {
                                negSum -= el;
                            }

                            // The pixel is scaled to 0..1 before weighting, so the clamp below
                            // works in 0..1 instead of 0..255.
                            sum += el * (src[x, y] / 255f);
                        }
                    }
                }
            }

            // If every in-range weight is zero, sum stays 0, convert is 1 and the pixel becomes 0.
            convert = (posSum + negSum) > 0
                ? +1f / (posSum + negSum) : +1f;

            sum = (sum + negSum) * convert;

            if (sum < 0) sum = 0;
            if (sum > 1) sum = 1;

            res[px, py] = (byte)(sum * 255);
        }

    }
}
