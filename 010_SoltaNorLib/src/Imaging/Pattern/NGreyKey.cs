/*
 * Renders a horizontal grey ramp whose levels follow a gamma curve, as a width by height byte
 * matrix, and draws the same ramp in the node's own area. Work fills each column x with
 * pow(x/width, 1/gamma)*255, emits the strip and requests a repaint. PaintCustomArea redraws the
 * ramp across the visible area using the gamma stored by the last Work call.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;

using System.Drawing;

namespace SoltaNor.Lib.Imaging.Pattern
{
    [StaticNodeInfo(typeof(NGreyKey), "GetNodeInfo")]
    public class NGreyKey : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NGreyKey_Caption,
                                         Resources.Group_Imaging_Pattern,
                                         Resources.NGreyKey_Description);
        }

        /// <summary>
        /// Defaults written to the ports by OnInitPortDefaults; a 256 wide strip gives one column
        /// per input step.
        /// </summary>
        private const double GAMMA_DEF = 2.2;
        private const int WIDTH_DEF = 256;
        private const int HEIGHT_DEF = 64;

        private readonly InPort gammaIP;
        private readonly InPort widthIP;
        private readonly InPort heightIP;
        private readonly OutPort bitmapOP;

        private double gamma;
        private int width;
        private int height;

        public NGreyKey()
            : base(true, false)
        {
            this.gammaIP = new InPort(this, "gamma", typeof(double));
            this.widthIP = new InPort(this, "width", typeof(int));
            this.heightIP = new InPort(this, "height", typeof(int));
            this.bitmapOP = new OutPort(this, "bitmap", typeof(Matrix<byte>));

            this.AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults(); // IMPORTANT TO BE CALLED FIRST!

            this.gammaIP.UpdateToken(new Token(GAMMA_DEF));
            this.widthIP.UpdateToken(new Token(WIDTH_DEF));
            this.heightIP.UpdateToken(new Token(HEIGHT_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            nVis.ClientWidth = 48;
            nVis.ClientHeight = 16;
            nVis.ShowName = false;

            this.gammaIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            this.widthIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            this.heightIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
        }

        public override void Work(TokenSet ts)
        {
            TokenState tokenState = ts.MinTokenState;

            // If any input is unset, the output is cleared instead of rendering.
            if (tokenState == TokenState.NotSet)
            {
                this.bitmapOP.UpdateTokenNotSet();
                return;
            }

            // Falls back to 1, a linear ramp, when the port has no current value, not to
            // GAMMA_DEF.
            this.gamma = this.gammaIP.GetCurrentValue(1d);
            this.width = this.widthIP.GetCurrentValue(WIDTH_DEF);
            this.height = this.heightIP.GetCurrentValue(HEIGHT_DEF);

            // RENDER
            Matrix<byte> strip = new Matrix<byte>(this.width, this.height, 0);
            byte[,] pixels = (byte[,]) strip;

            for (int x = 0; x < this.width; x++)
            {
                // x/width stays in [0,1), so the last column stays just below 255. With width 256
                // and gamma 2.2, x=64 gives 0.25^(1/2.2)*255 ≈ 135.8, which is stored as 135.
                double gray = (double)x / (double)this.width;

                // gamma-corrected level
                gray = Math.Pow(gray, 1 / this.gamma) * 255.0;

                // Every row gets the same value, so the strip only varies horizontally.
                for (int y = 0; y < this.height; y++)
                {
                    // assign setting
                    pixels[x, y] = (byte)gray;
                }
            }

            // assign output
            this.bitmapOP.UpdateToken(strip, tokenState);

            // save visualization information
            this.SaveRepaintCustomArea();
        }

        /// <summary>
        /// Uses the area width rather than the port width, so the preview always spans the drawn
        /// area whatever size was rendered.
        /// </summary>
        protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
            if (area.Width > 0 && area.Height > 0)
            {
                for (int x = 0; x < area.Width; x++)
                {
                    double gray = (double)x / area.Width;

                    // gamma-corrected level
                    gray = Math.Pow(gray, 1 / this.gamma) * 255.0;

                    // One one-pixel vertical line per column; each pen is disposed right after
                    // use.
                    Pen pen = new Pen(Color.FromArgb((int)gray, (int)gray, (int)gray));

                    g.DrawLine(pen, area.Left + x, area.Top, area.Left + x, area.Bottom);

                    pen.Dispose();
                }
            }
        }
    }
}
