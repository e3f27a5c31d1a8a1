/*
 * Compares every pixel of a single-channel gray image with a scalar using OpenCV's cvCmpS and
 * emits an 8-bit gray image of match flags. OnInitPortDefaults seeds the value and method ports
 * with 0.5 and CV_CMP_EQ. InitVisualization places those two ports on the node's left side. Work
 * falls back to the same constants when a token carries no value. It produces output only when an
 * image is present and the minimum token state is set.
 */
using SoltaNor.Core;
using SoltaNor.Model;
using Emgu.CV;
using CvEnum = Emgu.CV.CvEnum;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvCmpS", "OpenCV", "Vergleicht ein Bild mit einem Skalar.")]
    public class NcvCmpS : VisualNode
    {
        /// <summary>
        /// Default threshold for the value port, also used by Work as the fallback when the token
        /// holds no double.
        /// </summary>
        private const double VALUE_DEF = 0.5D;
        private const CvEnum.CMP_TYPE METHOD_DEF = CvEnum.CMP_TYPE.CV_CMP_EQ;

        private readonly InPort iP;
        private readonly InPort valueIP;
        private readonly InPort methodIP;
        private readonly OutPort oP;

        static NcvCmpS()
        {
            ImageConverter.Initialize();
        }

        #region Constructor

        public NcvCmpS()
            : base(true)
        {
            // Only single-channel gray images are accepted, because a single scalar is compared
            // against each pixel.
            iP = new InPort(this, "img", typeof(Image<Gray, byte>), typeof(Image<Gray, float>), typeof(Image<Gray, double>), typeof(Image<Gray, sbyte>));
            valueIP = new InPort(this, "value", typeof(double));
            methodIP = new InPort(this, "method", typeof(CvEnum.CMP_TYPE));

            oP = new OutPort(this, "result", typeof(Image<Gray, byte>));

            AttachExtension(new InPortPersistenceExt());
        }

        #endregion Constructor

        #region DefaultSetting

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            // Seeds both parameter ports so the node can run with only an image connected.
            valueIP.UpdateToken(new Token(VALUE_DEF));
            methodIP.UpdateToken(new Token(METHOD_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            methodIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
        }

        #endregion DefaultSetting

        #region Functionality

        public override void Work(TokenSet ts)
        {
            TokenState minTS = ts.MinTokenState;
            IImage img = ts[iP].GetValue<IImage>();
            double valueVal = ts[valueIP].GetValue<double>(VALUE_DEF);
            CvEnum.CMP_TYPE methodVal = ts[methodIP].GetValue<CvEnum.CMP_TYPE>(METHOD_DEF);

            // Unlike the two-image nodes, this one also refuses to run when any input is still not
            // set.
            if (minTS != TokenState.NotSet && img != null)
            {
                // The result buffer is an 8-bit gray image of the input's size, as the port says.
                IImage res = new Image<Gray, byte>(img.Size);

                // OpenCV writes 255 where the comparison holds and 0 elsewhere; with CV_CMP_GT and
                // value 100, a pixel of 120 becomes 255 and a pixel of 80 becomes 0.
                CvInvoke.cvCmpS(img.Ptr, valueVal, res.Ptr, methodVal);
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
