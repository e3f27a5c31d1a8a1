/*
 * Takes the per-pixel maximum of two single-channel gray images with OpenCV's cvMax. Both inputs
 * and the output share one group of four gray pixel types. Work allocates the output from the
 * first image and publishes it with the set's minimum token state. When either image is absent, it
 * marks the output not set.
 */
using SoltaNor.Core;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvMax", "OpenCV", "Bildet das Maximum zweier Bilder.")]
    public class NcvMax : StreamNode
    {
        private readonly InPort img1IP;
        private readonly InPort img2IP;
        private readonly OutPort oP;

        /// <summary>
        /// The static constructor runs once before the first instance is created, so converter
        /// setup precedes any port use.
        /// </summary>
        static NcvMax()
        {
            ImageConverter.Initialize();
        }

        #region Constructor

        public NcvMax()
        {
            var iDG = new InPortDataTypeGroup(typeof(Image<Gray, byte>),
                                              typeof(Image<Gray, float>),
                                              typeof(Image<Gray, double>),
                                              typeof(Image<Gray, sbyte>));

            img1IP = new InPort(this, "img1", iDG);
            img2IP = new InPort(this, "img2", iDG);

            oP = new OutPort(this, "result", iDG);
        }

        #endregion Constructor

        #region Functionality

        public override void Work(TokenSet ts)
        {
            TokenState minTS = ts.MinTokenState;
            IImage img1 = ts[img1IP].GetValue<IImage>();
            IImage img2 = ts[img2IP].GetValue<IImage>();

            if (img1 != null && img2 != null)
            {
                IImage result = ImageTypeHelper.CreateImage(img1);

                // Each output pixel is the larger input value; pixels of 30 and 70 give 70.
                CvInvoke.cvMax(img1.Ptr, img2.Ptr, result.Ptr);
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
