/*
 * ORs each pixel of an image with a color scalar taken from a ColorType port, using OpenCV's
 * cvOrS. An optional 8-bit gray mask can limit the operation to the pixels it marks.
 * InitVisualization places the value port on the left, but no default is seeded for it, so Work
 * produces output only once both a color and an image have arrived. Otherwise the result port is
 * marked as not set.
 */
using SoltaNor.Core;
using SoltaNor.Model;
using Emgu.CV;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    [NodeInfo("cvOrS", "OpenCV", "Berechnet eine bitweise Oder-Verknüpfung mit einem Skalar.")]
    public class NcvOrS : VisualNode
    {
        private readonly InPort imgIP;
        private readonly InPort maskIP;
        private readonly InPort valueIP;
        private readonly OutPort oP;

        static NcvOrS()
        {
            ImageConverter.Initialize();
        }

        #region Constructor

        public NcvOrS()
            : base(true)
        {
            var iDG = new InPortDataTypeGroup(ImageTypeHelper.allTypes);
            imgIP = new InPort(this, "img", iDG);
            maskIP = new InPort(this, "mask", typeof(Image<Gray, byte>)) { IsMandatory = false };
            // The value arrives as a ColorType, whose MCvScalar supplies the per-channel operand
            // for the native call.
            valueIP = new InPort(this, "value", typeof(ColorType));

            oP = new OutPort(this, "result", iDG);
        }

        #endregion Constructor

        #region DefaultSetting

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        #endregion DefaultSetting

        #region Functionality

        public override void Work(TokenSet ts)
        {
            // Only the mask is dropped from the minimum state, so an unset color value still
            // counts toward it.
            ts.ExcludeFromMinMaxCalculation(new[] { "mask" });
            TokenState minTS = ts.MinTokenState;
            IImage img = ts[imgIP].GetValue<IImage>();
            Image<Gray, byte> mask = ts[maskIP].GetValue<Image<Gray, byte>>();
            ColorType value = ts[valueIP].GetValue<ColorType>();

            if (img != null && value != null)
            {
                IImage result = ImageTypeHelper.CreateImage(img);
                // Each channel is ORed with the matching scalar component; a byte channel of 12
                // ORed with 3 becomes 15.
                CvInvoke.cvOrS(img.Ptr, value.MCvScalar, result.Ptr, mask != null ? mask.Ptr : System.IntPtr.Zero);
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
