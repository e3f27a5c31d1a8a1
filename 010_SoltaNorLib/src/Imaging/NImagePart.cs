/*
 * Cuts a rectangular region out of an image that arrives as a byte matrix, an RGB image or an ARGB
 * image. Work checks which of the three types the source port currently supports. It crops every
 * channel separately with the same rectangle through CalculateResult, then rebuilds an image of
 * the same kind. The result has the rectangle's size, and any part of the rectangle past the right
 * or bottom edge of the source stays zero. A not-set input or a null image produces a not-set
 * output.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {
    [StaticNodeInfo(typeof(NImagePart), "GetNodeInfo")]
    public class NImagePart : VisualNode {

        #region ---- NodeInfo ----

            public static NodeInfoAttribute GetNodeInfo() {
                return new NodeInfoAttribute(Resources.NImagePart_Caption, 
                                                Resources.Group_Imaging, 
                                                Resources.NImagePart_Description);
            }

        #endregion

        #region ---- Ports ----

            private readonly InPort bmpIP;

            private readonly InPort rectIP;

            private readonly OutPort bmpOP;

        #endregion

        #region ---- Construction ----

            public NImagePart() : base(true, false) {
                rectIP = new InPort(this, "rect", typeof(Rectangle));
                bmpIP = new InPort(this, "source", typeof(ARGBImage), typeof(RGBImage), typeof(Matrix<byte>));
                // Built from the source port instead of from a fixed type, because Work sends back
                // the same image kind it received.
                bmpOP = new OutPort(this, "result", bmpIP);
            
                AttachExtension(new InPortPersistenceExt());
            }

        #endregion

        #region ---- INode interface ----
            
            protected override void InitVisualization(NodeVisualization nVis) {
                rectIP.AttachExtension(new PortVisualization(PortOrientation.TOP,0));
            }

            public override void Work(TokenSet ts) {
                var state = ts.MinTokenState;
                if(state == TokenState.NotSet) {
                    bmpOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                } else {
                    // An unset rectangle falls back to an empty one at the origin, which gives a
                    // zero-sized crop.
                    var rect = ts[rectIP].GetValue(new Rectangle(0, 0, 0, 0));
                    var bmpT = ts[bmpIP];
                    if(bmpT.Value != null) {
                        // The branch is chosen by the port's supported data type, not by the
                        // runtime type of the token value. Each branch returns after its update,
                        // so only one output token is sent.
                        if(bmpIP.SupportedDataType == typeof(Matrix<byte>)) {
                            Matrix<byte> bmp = bmpT.GetValue((Matrix<byte>)null);
                            bmpOP.UpdateToken(CalculateResult(bmp, rect), state, ts.StreamOfSet, ts.IndexOfSet);
                            return;
                        } else if(bmpIP.SupportedDataType == typeof(RGBImage)) {
                            // Each colour channel is cropped on its own with the same rectangle,
                            // and the channels are recombined in R, G, B order.
                            RGBImage bmp = (RGBImage)bmpT.GetValue((RGBImage)null);
                            bmpOP.UpdateToken(new RGBImage(
                                CalculateResult(bmp.R, rect),
                                CalculateResult(bmp.G, rect),
                                CalculateResult(bmp.B, rect)),
                                state, ts.StreamOfSet, ts.IndexOfSet);
                            return;
                        } else if(bmpIP.SupportedDataType == typeof(ARGBImage)) {
                            ARGBImage bmp = (ARGBImage)bmpT.GetValue((ARGBImage)null);
                            // Same as the RGB branch, with the alpha channel cropped first and
                            // passed first.
                            bmpOP.UpdateToken(new ARGBImage(
                                CalculateResult(bmp.A, rect),
                                CalculateResult(bmp.R, rect),
                                CalculateResult(bmp.G, rect),
                                CalculateResult(bmp.B, rect)),
                                state, ts.StreamOfSet, ts.IndexOfSet);
                            return;
                        }
                    } else {
                        //-- Bitmap is null
                        bmpOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                    }
                }
            }

        #endregion

        #region ---- Helpers ----

            private Matrix<byte> CalculateResult(Matrix<byte> source, Rectangle rect) {
                // Clips the copy to the source. With a source 100 wide, rect.X = 80 and rect.Width
                // = 40, the copy covers min(40, 20) = 20 columns, and the other 20 columns of the
                // result keep their fill value of 0.
                int partWidth = Math.Min(rect.Width, source.Width - rect.X);
                int partHeight = Math.Min(rect.Height, source.Height - rect.Y);
                // The result is allocated at the full rectangle size and zero-filled, so clipped
                // areas read as 0.
                Matrix<byte> res = new Matrix<byte>(rect.Width, rect.Height, 0);
                byte[,] srcMat = (byte[,])source;
                byte[,] resMat = (byte[,])res;
                int srcXOffset = rect.X;
                int srcYOffset = rect.Y;
                for(int y = 0; y < partHeight; y++) {
                    for(int x = 0; x < partWidth; x++) {
                        // Result pixel (x, y) comes from source pixel (x + rect.X, y + rect.Y).
                        // Matrices are indexed column first.
                        resMat[x, y] = srcMat[x + srcXOffset, y + srcYOffset];
                    }
                }
                return res;
            }

        #endregion

    }

}
