/*
 * Combines two images with a bitwise exclusive or per pixel, optionally restricted to a gray byte
 * mask, and emits the result. Both images must be present; otherwise a not-set token goes out for
 * the set's stream and index. The result's state is the lowest among the inputs other than the
 * mask.
 */
using Emgu.CV;
using Emgu.Util;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Berechnet eine Exlusiv-Oder-Verknüpfung je Pixel.
    /// </summary>
    [NodeInfo("cvXor", "OpenCV", "Berechnet eine Exlusiv-Oder-Verknüpfung je Pixel.")]
    public class NcvXor : StreamNode
    {
        static NcvXor() { ImageConverter.Initialize(); }

        private readonly InPort img1IP;
        private readonly InPort img2IP;
        private readonly InPort maskIP;

        private readonly OutPort oP;

        public NcvXor()
        {
            var grp = new InPortDataTypeGroup(ImageTypeHelper.allTypes);

            img1IP = new InPort(this, "img1", grp);
            img2IP = new InPort(this, "img2", grp);
            maskIP = new InPort(this, "mask", typeof(Image<Gray, byte>)) { IsMandatory = false };

            oP = new OutPort(this, "result", grp);
        }

        public override void Work(TokenSet ts)
        {
            // Runs before MinTokenState is read, so that the optional mask does not count toward
            // the minimum.
            ts.ExcludeFromMinMaxCalculation("mask");

            var minState = ts.MinTokenState;

            IImage img1 = ts[img1IP].GetValue<IImage>(null);
            IImage img2 = ts[img2IP].GetValue<IImage>(null);
            Image<Gray, byte> mask = ts[maskIP].GetValue<Image<Gray, byte>>(null);

            if (img1 != null && img2 != null)
            {
                IImage imgRes = ImageTypeHelper.CreateImage(img1);

                // On a byte channel, 10 xor 15 gives 5. A zero pointer in place of the mask means
                // every pixel is processed.
                CvInvoke.cvXor(img1.Ptr, img2.Ptr, imgRes.Ptr, (mask != null) ? mask.Ptr : System.IntPtr.Zero);
                oP.UpdateToken(imgRes, minState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }
    }
}
