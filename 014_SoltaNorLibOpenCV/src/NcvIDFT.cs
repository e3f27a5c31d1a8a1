using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvIDFT implementation
    /// </summary>
    [NodeInfo("cvIDFT", "OpenCV", "Führt eine inverse diskrete Fourier-Transformation auf einem Bild aus.")]
    public class NcvIDFT : StreamNode
    {
        /// <summary>
        /// The input is a single-channel float spectrum, as produced by NcvDFT.
        /// </summary>
        private SoltaNor.Core.InPort iP;       // fourierSpec
        /// <summary>
        /// The output is fixed to Gray float, whatever the input ports say.
        /// </summary>
        private SoltaNor.Core.OutPort oP;      // img

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvIDFT()
        {
            // Converters are initialised once per type.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a cv node with input IN and output OUT
        /// </summary>
        public NcvIDFT()
        {
            // cretate ports
            iP = new SoltaNor.Core.InPort(this, "fourierSpec", typeof(Image<Gray, float>));
            // The port type is fixed, not linked to iP.
            oP = new SoltaNor.Core.OutPort(this, "img", typeof(Image<Gray, float>));
        }

        /// <summary>
        /// Algorithm of where to define how output port should be respond to incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // Any state above zero is processed. At zero or below, an unset output is sent for
            // this stream and index.
            if (ts.MinTokenState > 0)
            {
                // read in fourierSpec
                Image<Gray, float> fourierSpec = ts[iP].GetValue<Image<Gray, float>>(null);

                if (fourierSpec != null)
                {
                    // The inverse is scaled by 1/N, so DFT followed by this node gives back the
                    // original values. For example, for 4x4 pixels it divides by 16.
                    Image<Gray, float> img = fourierSpec.DFT(CV_DXT.CV_DXT_INV_SCALE);

                    // invert it and put out
                    oP.UpdateToken(img, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else // no fourierSpec inserted
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid token inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
