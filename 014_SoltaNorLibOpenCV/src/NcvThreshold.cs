/*
 * Thresholds a gray image using a threshold, a maximum and a method, each taken from its own port.
 * OnInitPortDefaults seeds those three ports with 0.5, 1 and binary thresholding, and Work falls
 * back to the same constants when a token carries no value. A result is produced only if the image
 * is present and the set's lowest state is not NotSet. Otherwise a not-set token goes out for the
 * set's stream and index.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Bildet den Schwellwert für ein Bild.
    /// </summary>
    [NodeInfo("cvThreshold", "OpenCV", "Bildet den Schwellwert für ein Bild.")]
    public class NcvThreshold : VisualNode
    {
        static NcvThreshold() { ImageConverter.Initialize(); }

        /// <summary>
        /// These constants both seed the parameter ports and serve as the fallbacks passed to
        /// GetValue in Work.
        /// </summary>
        private const double THRESH_DEF = 0.5;
        private const double MAX_DEF = 1;
        private const THRESH METHOD_DEF = THRESH.CV_THRESH_BINARY;

        private readonly InPort iP;
        private readonly InPort threshIP;
        private readonly InPort maxIP;
        private readonly InPort methodIP;

        private readonly OutPort oP;

        public NcvThreshold()
            : base(true, false)
        {
            iP = new InPort(this, "img", ImageTypeHelper.grayTypes);
            threshIP = new InPort(this, "thresh", typeof(double));
            maxIP = new InPort(this, "max", typeof(double));
            methodIP = new InPort(this, "method", typeof(THRESH));

            oP = new OutPort(this, "result", iP);

            this.AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            threshIP.UpdateToken(new Token(THRESH_DEF, TokenState.Valid));
            maxIP.UpdateToken(new Token(MAX_DEF, TokenState.Valid));
            methodIP.UpdateToken(new Token(METHOD_DEF, TokenState.Valid));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            // Left-side positions 0, 1 and 2 give each parameter port its own slot.
            threshIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            maxIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
        }

        public override void Work(TokenSet ts)
        {
            var minState = ts.MinTokenState;

            IImage img = ts[iP].GetValue<IImage>(null);
            double thresh = ts[threshIP].GetValue<double>(THRESH_DEF);
            double max = ts[maxIP].GetValue<double>(MAX_DEF);
            THRESH method = ts[methodIP].GetValue<THRESH>(METHOD_DEF);

            // A present image is not enough on its own: the set's lowest state must also differ
            // from NotSet.
            if ((minState != TokenState.NotSet) && (img != null))
            {
                IImage imgThresh = ImageTypeHelper.CreateImage(img);

                // With the binary method, each pixel above thresh becomes max and every other
                // pixel becomes 0. On a float image with the defaults, 0.7 becomes 1 and 0.3
                // becomes 0.
                CvInvoke.cvThreshold(img.Ptr, imgThresh.Ptr, thresh, max, method);
                oP.UpdateToken(imgThresh, minState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }
    }
}
