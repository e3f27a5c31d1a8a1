/*
 * Node that computes the natural logarithm of every pixel of a floating-point image with cvLog. It
 * writes into a new image from ImageTypeHelper.CreateImage and passes that image on with the input
 * token's own state, stream and index.
 */
using System;
using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvLog", "OpenCV",
    "Berechnet den Logarithmus jedes Pixels.")]
    public class NcvLog : StreamNode
    {
        readonly InPort iP;
        readonly OutPort oP;

        static NcvLog()
        {
            ImageConverter.Initialize();
        }

        public NcvLog()
        {
            iP = new InPort(
                this,
                "img",
                ImageTypeHelper.floatingTypes);

            oP = new OutPort(this, "result", iP);
        }

        /// <summary>
        /// Reads only the single input token, so no MinTokenState check is made; a missing image
        /// gives a not-set output at that token's stream and index.
        /// </summary>
        public override void Work(TokenSet ts)
        {
            Token iPToken = ts[iP];
            Emgu.CV.IImage img = iPToken.GetValue<Emgu.CV.IImage>(null);
            if(img!=null)
            {
                Emgu.CV.IImage res = ImageTypeHelper.CreateImage(img);
                Emgu.CV.CvInvoke.cvLog(img.Ptr, res.Ptr);

                oP.UpdateToken(res, iPToken.State, iPToken.Stream, iPToken.Index);
            }
            else
                oP.UpdateTokenNotSet(iPToken.Stream, iPToken.Index);
        }
    }
}
