/*
 * Takes one image token and emits the next higher Gaussian pyramid level, built with a 5x5
 * Gaussian filter at twice the width and height. State, stream and index come from the input
 * token. A missing image yields a not-set token.
 */
using Emgu.CV;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Berechnet die nächst höhere Stufe der Pyramide.
    /// </summary>
    [NodeInfo("cvPyrUp", "OpenCV", "Berechnet die nächst höhere Stufe der Pyramide.")]
    public class NcvPyrUp : StreamNode
    {
        static NcvPyrUp() { ImageConverter.Initialize(); }

        private readonly InPort iP;

        private readonly OutPort oP;

        public NcvPyrUp()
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
                // The shift doubles each side, so a 320x240 input gives a 640x480 result of the
                // same colour type and depth.
                IImage imgRes = ImageTypeHelper.CreateImage(img.TypeOfColor, img.TypeOfDepth, img.Width << 1, img.Height << 1);

                CvInvoke.cvPyrUp(img.Ptr, imgRes.Ptr, Emgu.CV.CvEnum.FILTER_TYPE.CV_GAUSSIAN_5x5);
                oP.UpdateToken(imgRes, pIP.State, pIP.Stream, pIP.Index);
            }
            else
            {
                oP.UpdateTokenNotSet(pIP.Stream, pIP.Index);
            }
        }
    }
}
