/*
 * Node that applies cvSobel to a float image, taking the x order, y order and aperture size from
 * three int input ports. OnInitPortDefaults seeds those ports with the constant defaults, and
 * InitVisualization shows them as left-side ports at positions 0, 1 and 2. Work reads all four
 * tokens and passes the defaults as fallback values to GetValue. It then writes the derivative
 * into a result image created by ImageTypeHelper.CreateImage, or marks the output not set.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvSobel", "OpenCV",
    "Wendet den Sobel-Filter auf ein Bild an.")]
    public class NcvSobel : VisualNode
    {
        /// <summary>
        /// Each default is used twice: it seeds its parameter port and it is the fallback value
        /// handed to GetValue in Work.
        /// </summary>
        private const int X_ORDER_DEF = 1;
        private const int Y_ORDER_DEF = 1;
        private const int APERTURE_SIZE_DEF = 1;

        readonly InPort iP;
        readonly InPort xOrderIP;
        readonly InPort yOrderIP;
        readonly InPort apertureSzIP;

        readonly OutPort oP;

        static NcvSobel()
        {
            ImageConverter.Initialize();
        }

        public NcvSobel()
            : base(true, false)
        {
            iP = new InPort(
                this,
                "img",
                ImageTypeHelper.floatTypes);

            xOrderIP = new InPort(this, "xOrder", typeof(int));
            yOrderIP = new InPort(this, "yOrder", typeof(int));
            apertureSzIP = new InPort(this, "apertureSize", typeof(int));
            oP = new OutPort(this, "result", iP);

            AttachExtension(new InPortPersistenceExt()); // Werte für xOrd/yOrd/apSz überleben Laden/Speichern
        }

        public override void OnInitPortDefaults()
        {
            // Calls the base first, then puts tokens holding the defaults on the three parameter
            // ports, so a new node has parameter values before any input arrives.
            base.OnInitPortDefaults();

            xOrderIP.UpdateToken(new Token(X_ORDER_DEF));
            yOrderIP.UpdateToken(new Token(Y_ORDER_DEF));
            apertureSzIP.UpdateToken(new Token(APERTURE_SIZE_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            //Portvisualisierungen für die Properties
            xOrderIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            yOrderIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            apertureSzIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
        }

        public override void Work(TokenSet ts)
        {
            TokenState minState = ts.MinTokenState;
            IImage img;
            int xOrder, yOrder, apertureSz;
            IImage res;

            Token iPToken = ts[iP];
            img = iPToken.GetValue<IImage>(null);

            Token xOrderToken = ts[xOrderIP];
            xOrder = xOrderToken.GetValue<int>(X_ORDER_DEF);

            Token yOrderToken = ts[yOrderIP];
            yOrder = yOrderToken.GetValue<int>(Y_ORDER_DEF);

            apertureSz = ts[apertureSzIP].GetValue<int>(APERTURE_SIZE_DEF);

            // Runs only when no input is NotSet and an image is actually present; both
            // conditions are needed because the int inputs fall back to defaults.
            if (minState != TokenState.NotSet && img != null)
            {
                res = ImageTypeHelper.CreateImage(img);
                // Passes the raw native pointers of the source and the newly created result to
                // cvSobel together with the two derivative orders and the aperture size read
                // above.
                CvInvoke.cvSobel(img.Ptr, res.Ptr, xOrder, yOrder, apertureSz);
                oP.UpdateToken(res, minState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
    }
}
