using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvIDCT implementation
    /// </summary>
    [NodeInfo("cvIDCT", "OpenCV", "Führt eine inverse diskrete Cosinus-Transformation auf einem Bild aus.")]
    public class NcvIDCT : StreamNode
    {
        /// <summary>
        /// The input is a cosine spectrum stored as a single-channel float image.
        /// </summary>
        private SoltaNor.Core.InPort iP;       // cosSpec
        /// <summary>
        /// The reconstructed image is output as Gray float.
        /// </summary>
        private SoltaNor.Core.OutPort oP;      // img

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvIDCT()
        {
            // Converters are initialised once per type.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a cv node with input IN and output OUT
        /// </summary>
        public NcvIDCT()
        {
            // cretate ports
            iP = new SoltaNor.Core.InPort(this, "cosSpec", typeof(Image<Gray, float>));
            // The port type is fixed, not linked to iP.
            oP = new SoltaNor.Core.OutPort(this, "img", typeof(Image<Gray, float>));
        }

        /// <summary>
        /// Algorithm of where to define how output port should be respond to incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // Only states above zero are transformed; all others give an unset output.
            if (ts.MinTokenState > 0)
            {
                // read in cosSpec
                Image<Gray, float> cosSpec = ts[iP].GetValue<Image<Gray, float>>(null);

                // A null or mistyped spectrum gives an unset output.
                if (cosSpec != null)
                {
                    // The inverse DCT reverses a forward DCT of the same size without any extra
                    // scaling step here.
                    Image<Gray, float> img = cosSpec.DCT(CV_DCT_TYPE.CV_DXT_INVERSE);

                    // invert it and put out
                    oP.UpdateToken(img, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else // no cosSpec inserted
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid token inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
