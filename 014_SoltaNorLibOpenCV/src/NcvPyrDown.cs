/*
 * Takes one image token and emits the next lower Gaussian pyramid level, built with a 5x5 Gaussian
 * filter at half the width and height. The output token keeps the input token's state, stream and
 * index. A missing image yields a not-set token instead.
 */
using Emgu.CV;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Berechnet die nächst niedrige Stufe der Pyramide.
    /// </summary>
    [NodeInfo("cvPyrDown", "OpenCV", "Berechnet die nächst niedrige Stufe der Pyramide.")]
    public class NcvPyrDown : StreamNode
    {
        static NcvPyrDown() { ImageConverter.Initialize(); }

        private readonly InPort iP;

        private readonly OutPort oP;

        public NcvPyrDown()
        {
            iP = new InPort(this, "img", ImageTypeHelper.allTypes);

            oP = new OutPort(this, "result", iP);
        }

        public override void Work(TokenSet ts)
        {
            Token pIP = ts[iP];
            IImage img = pIP.GetValue<IImage>(null);

            if (img != null)
            {
                // The shift halves each side and rounds down, so a 640x480 input gives a 320x240
                // result of the same colour type and depth.
                IImage imgRes = ImageTypeHelper.CreateImage(img.TypeOfColor, img.TypeOfDepth, img.Width >> 1, img.Height >> 1);

                CvInvoke.cvPyrDown(img.Ptr, imgRes.Ptr, Emgu.CV.CvEnum.FILTER_TYPE.CV_GAUSSIAN_5x5);
                oP.UpdateToken(imgRes, pIP.State, pIP.Stream, pIP.Index);
            }
            else
            {
                oP.UpdateTokenNotSet(pIP.Stream, pIP.Index);
            }
        }
    }
}
