/*
 * Subtracts a colour scalar from each pixel of an image, optionally limited to a gray byte mask,
 * and emits the result. Work needs both the image and the value. If either is missing, it emits a
 * not-set token for the set's stream and index. Otherwise the result carries the lowest state of
 * the inputs other than the mask.
 */
using System;
using Emgu.CV;
using Emgu.Util;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.OpenCV
{
    /// <summary>
    /// Berechnet die Differenz je Pixel eines Bildes und einem Scalar.
    /// </summary>
    [NodeInfo("cvSubS", "OpenCV", "Berechnet die Differenz je Pixel zu einem Skalar.")]
    public class NcvSubS : VisualNode
    {
        static NcvSubS() { ImageConverter.Initialize(); }

        private readonly InPort imgIP;
        private readonly InPort maskIP;
        private readonly InPort valueIP;

        private readonly OutPort oP;

        public NcvSubS()
            : base(true, false)
        {
            var grp = new InPortDataTypeGroup(ImageTypeHelper.allTypes);

            imgIP = new InPort(this, "img", grp);
            maskIP = new InPort(this, "mask", typeof(Image<Gray, byte>)) { IsMandatory = false };
            valueIP = new InPort(this, "value", typeof(ColorType));

            oP = new OutPort(this, "result", grp);
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            base.InitVisualization(nVis);

            // Places the value port on the left side at position 0.
            valueIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        public override void Work(TokenSet ts)
        {
            // Runs before MinTokenState is read, so that the optional mask does not count toward
            // the result's state.
            ts.ExcludeFromMinMaxCalculation("mask");

            var minState = ts.MinTokenState;

            IImage img = ts[imgIP].GetValue<IImage>(null);
            Image<Gray, byte> mask = ts[maskIP].GetValue<Image<Gray, byte>>(null);
            ColorType value = ts[valueIP].GetValue<ColorType>(null);

            if (img != null && value != null)
            {
                IImage imgRes = ImageTypeHelper.CreateImage(img);

                // The result is pixel minus value: with a value of 30 on a byte channel, 100
                // becomes 70 and 20 saturates to 0. IntPtr.Zero stands for no mask.
                CvInvoke.cvSubS(img.Ptr, value.MCvScalar, imgRes.Ptr, (mask != null) ? mask.Ptr : System.IntPtr.Zero);
                oP.UpdateToken(imgRes, minState, ts.StreamOfSet, ts.IndexOfSet);
            }
            else
            {
                oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }
    }
}
