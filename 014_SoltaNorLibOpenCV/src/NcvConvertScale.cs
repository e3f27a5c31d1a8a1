/*
 * Maps each pixel to input times scale plus shift with OpenCV's cvConvertScale and writes into an
 * image of the input's own type. The constructor builds an image port, a mandatory scale port and
 * an optional shift port. OnInitPortDefaults seeds scale with 1 and leaves shift unset, and
 * InitVisualization stacks both on the node's left side. Work reads the values with fallbacks of 1
 * and 0, so an unconnected node reproduces its input.
 */
using SoltaNor.Core;
using SoltaNor.Model;
using Emgu.CV;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvConvertScale", "OpenCV", "Führt eine Addition und eine Multiplikation mit zwei Skalaren durch.")]
    public class NcvConvertScale : VisualNode
    {
        private const double SCALE_DEF = 1d;
        private const double SHIFT_DEF = 0d;

        private readonly InPort iP;
        private readonly InPort scaleIP;
        private readonly InPort shiftIP;
        private readonly OutPort oP;

        static NcvConvertScale()
        {
            ImageConverter.Initialize();
        }

        #region Constructor

        public NcvConvertScale()
            : base(true)
        {
            iP = new InPort(this, "img", ImageTypeHelper.allTypes);
            scaleIP = new InPort(this, "scale", typeof (double));
            shiftIP = new InPort(this, "shift", typeof (double)) { IsMandatory = false };

            // The result port is created from the image port rather than from a fixed type list.
            oP = new OutPort(this, "result", iP);

            AttachExtension(new InPortPersistenceExt());
        }

        #endregion Constructor

        #region DefaultSetting

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            scaleIP.UpdateToken(new Token(SCALE_DEF));
            // Shift starts as a not-set token rather than 0, so it never counts toward the minimum
            // token state.
            shiftIP.UpdateToken(new Token(TokenState.NotSet));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            scaleIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            shiftIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
        }

        #endregion DefaultSetting

        #region Functionality

        public override void Work(TokenSet ts)
        {
            // Shift starts unset and is left out of the minimum, so an image and a scale are
            // enough; an unset shift falls back to SHIFT_DEF below.
            ts.ExcludeFromMinMaxCalculation("shift");
            TokenState minTS = ts.MinTokenState;
            IImage img = ts[iP].GetValue<IImage>();
            double scaleVal = ts[scaleIP].GetValue<double>(SCALE_DEF);
            double shiftVal = ts[shiftIP].GetValue<double>(SHIFT_DEF);

            if (minTS != TokenState.NotSet && img != null)
            {
                // The output copies the input's type, so results are saturated to that depth
                // rather than widened.
                IImage res = ImageTypeHelper.CreateImage(img);

                // For example, with scale 2 and shift 10, a byte pixel of 50 becomes 110, while a
                // pixel of 200 would give 410 and is clipped to 255.
                CvInvoke.cvConvertScale(img.Ptr, res.Ptr, scaleVal, shiftVal);
                oP.UpdateToken(res, minTS, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        #endregion Functionality
    }
}
