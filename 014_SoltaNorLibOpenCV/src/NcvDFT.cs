using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.CvEnum;

using SoltaNor.Core;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// cvDFT implementation
    /// </summary>
    [NodeInfo("cvDFT", "OpenCV", "Führt eine diskrete Fourier-Transformation auf einem Bild aus.")]
    public class NcvDFT : StreamNode
    {
        /// <summary>
        /// Only single-channel float images are accepted, since the DFT needs float data.
        /// </summary>
        private SoltaNor.Core.InPort iP;       // img
        /// <summary>
        /// The spectrum is output as a single-channel float image.
        /// </summary>
        private SoltaNor.Core.OutPort oP;      // fourierSpec

        /// <summary>
        /// Initializes the whole static class, e.g. with often converted image types
        /// </summary>
        static NcvDFT()
        {
            // Converters are initialised once per type.
            ImageConverter.Initialize();
        }

        /// <summary>
        /// Creates a cv node with input IN and output OUT
        /// </summary>
        public NcvDFT()
        {
            // cretate ports
            iP = new SoltaNor.Core.InPort(this, "img", typeof(Image<Gray, float>));
            // The output type is fixed rather than taken from iP.
            oP = new SoltaNor.Core.OutPort(this, "fourierSpec", typeof(Image<Gray, float>));
        }

        /// <summary>
        /// Algorithm of where to define how output port should be respond to incoming tokens
        /// </summary>
        /// <param name="ts">token set</param>
        public override void Work(SoltaNor.Core.TokenSet ts)
        {
            // States of zero or less give an unset output instead of a transform.
            if (ts.MinTokenState > 0)
            {
                // read in img
                Image<Gray, float> img = ts[iP].GetValue<Image<Gray, float>>(null);

                // A missing image or an image of the wrong type also gives an unset output.
                if (img != null)
                {
                    // The forward transform is unscaled, and its matching inverse is NcvIDFT with
                    // inverse scaling.
                    Image<Gray, float> fourierSpec = img.DFT(CV_DXT.CV_DXT_FORWARD);

                    // transform it and put out
                    oP.UpdateToken(fourierSpec, ts.MinTokenState, ts.StreamOfSet, ts.IndexOfSet);
                }
                else // no img inserted
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
            else // no valid token inserted
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
