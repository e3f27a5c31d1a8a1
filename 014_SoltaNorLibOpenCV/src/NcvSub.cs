/*
 * Subtracts a second image from a first, pixel by pixel, optionally only where a gray byte mask
 * allows, and emits the difference. Work reads all three ports from one token set and stamps the
 * result with the set's lowest state. If either image is missing, it emits a not-set token for the
 * set's stream and index.
 */
using Emgu.CV;
using Emgu.Util;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Berechnet die Differenz je Pixel zweier Bilder.
    /// </summary>
    [NodeInfo("cvSub", "OpenCV", "Berechnet die Differenz je Pixel.")]
    public class NcvSub : StreamNode
    {
        static NcvSub() { ImageConverter.Initialize(); }

        private readonly InPort img1IP;
        private readonly InPort img2IP;
        private readonly InPort maskIP;

        private readonly OutPort oP;

        public NcvSub()
        {
            var grp = new InPortDataTypeGroup(ImageTypeHelper.allTypes);

            img1IP = new InPort(this, "img1", grp);
            img2IP = new InPort(this, "img2", grp);
            maskIP = new InPort(this, "mask", typeof(Image<Gray, byte>)) { IsMandatory = false };

            oP = new OutPort(this, "result", grp);
        }

        public override void Work(TokenSet ts)
        {
            // Runs before MinTokenState is read, so that the optional mask's token is left out of
            // the minimum state.
            ts.ExcludeFromMinMaxCalculation("mask");

            var minState = ts.MinTokenState;

            IImage img1 = ts[img1IP].GetValue<IImage>(null);
            IImage img2 = ts[img2IP].GetValue<IImage>(null);
            Image<Gray, byte> mask = ts[maskIP].GetValue<Image<Gray, byte>>(null);

            if (img1 != null && img2 != null)
            {
                IImage imgRes = ImageTypeHelper.CreateImage(img1);

                // In OpenCV's C API, IntPtr.Zero means no mask, so every pixel is written. On
                // 8-bit images the difference saturates, so 50 - 80 gives 0.
                CvInvoke.cvSub(img1.Ptr, img2.Ptr, imgRes.Ptr, (mask != null) ? mask.Ptr : System.IntPtr.Zero);
                oP.UpdateToken(imgRes, minState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }
    }
}
