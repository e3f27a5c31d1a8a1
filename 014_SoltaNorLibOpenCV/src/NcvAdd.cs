/*
 * Adds two images pixel by pixel with OpenCV's cvAdd and publishes the sum on the result port. An
 * optional 8-bit gray mask can limit the sum to the pixels it marks. The constructor builds the
 * ports. Work reads one token set, allocates an output shaped like the first image and calls the
 * native routine. It then emits the result with the set's minimum token state, or marks the output
 * as not set when either image is missing.
 */
using SoltaNor.Core;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvAdd", "OpenCV", "Berechnet die Summe je Pixel.")]
    public class NcvAdd : StreamNode
    {
        private readonly InPort img1IP;
        private readonly InPort img2IP;
        private readonly InPort maskIP;
        private readonly OutPort oP;

        static NcvAdd()
        {
            ImageConverter.Initialize();
        }

        #region Constructor


        public NcvAdd()
        {
            var iDG = new InPortDataTypeGroup(ImageTypeHelper.allTypes);

            img1IP = new InPort(this, "img1", iDG);
            img2IP = new InPort(this, "img2", iDG);
            maskIP = new InPort(this, "mask", typeof (Image<Gray, byte>)) { IsMandatory = false };

            oP = new OutPort(this, "result", iDG);
        }

        #endregion Constructor

        #region Functionality

        public override void Work(TokenSet ts)
        {
            // Leaves the optional mask out of the minimum token state read next, so that state
            // reflects only the two images.
            ts.ExcludeFromMinMaxCalculation(new[] { "mask" });
            TokenState minTS = ts.MinTokenState;
            IImage img1 = ts[img1IP].GetValue<IImage>();
            IImage img2 = ts[img2IP].GetValue<IImage>();
            Image<Gray, byte> mask = ts[maskIP].GetValue<Image<Gray, byte>>();

            if (img1 != null && img2 != null)
            {
                IImage result = ImageTypeHelper.CreateImage(img1);
                // A zero pointer in place of the mask makes OpenCV process every pixel.
                CvInvoke.cvAdd(img1.Ptr, img2.Ptr, result.Ptr, mask != null ? mask.Ptr : System.IntPtr.Zero);
                oP.UpdateToken(result, minTS, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }
        #endregion Functionality
    }
}
