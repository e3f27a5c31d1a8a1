/*
 * Computes a per-pixel threshold map from a byte image. For each pixel it takes the neighbourhood
 * mean or median, shifts and scales that value by the offset r, clamps it to 0..255 and writes it
 * into an output matrix of the same size. Work copies the three parameter tokens into the working
 * fields on each call that has an image, before the pixel loop reads them. A not-set input or a
 * null image produces a not-set output token.
 */
using SoltaNor.Core;
using SoltaNor.Types.Base;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {

    [StaticNodeInfo(typeof(NDynamicThreshold),"GetNodeInfo")]
    public class NDynamicThreshold:VisualNode {

        #region ---- Port Defaults ----

            /// <summary>
            /// Radius passed to the mean or median call. It is also the fallback when the radius
            /// token has no value.
            /// </summary>
            private const int RADIUS_DEF = 1;

            /// <summary>
            /// Offset r in r + (1 - r/128) * mean. It is also the fallback when the r token has no
            /// value.
            /// </summary>
            private const float R_DEF = 40f;

            private const bool USE_MED_DEF = false;

        #endregion       

        #region ---- NodeInfo ----

            public static NodeInfoAttribute GetNodeInfo() { 
                return new NodeInfoAttribute(Resources.NDynamicThreshold_Caption, 
                                                Resources.Group_Imaging, 
                                                Resources.NDynamicThreshold_Description);
            }

        #endregion

        #region ---- Ports ----

            private readonly InPort sourceIP;

            private readonly InPort radiusIP;

            private readonly InPort rIP;

            private readonly InPort medIP;

            private readonly OutPort resultOP;

        #endregion

        #region ---- Working Data ----

            /// <summary>
            /// Working copies of the parameter tokens. They are overwritten in Work before the
            /// pixel loop, so they only hold the current values during that call.
            /// </summary>
            private int radius;

            private float r;

            private bool useMedian;

        #endregion

        #region ---- Construction ----

            //Constructor    
            public NDynamicThreshold()
                : base(true, false) {
                sourceIP = new InPort(this,"image", typeof(Matrix<byte>));
                radiusIP = new InPort(this, "radius", typeof(int));
                rIP = new InPort(this, "r", typeof(float));
                medIP = new InPort(this, "median", typeof(bool));
                //
                resultOP = new OutPort(this,"threshold", typeof(Matrix<byte>));
                //
                AttachExtension(new InPortPersistenceExt());
            }

        #endregion

        #region ---- INode interface ----

            public override void OnInitPortDefaults() {
                base.OnInitPortDefaults();
                radiusIP.UpdateToken(new Token(RADIUS_DEF));
                rIP.UpdateToken(new Token(R_DEF));
                medIP.UpdateToken(new Token(USE_MED_DEF));
            }

            protected override void InitVisualization(NodeVisualization nVis) {
                radiusIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 1));
                rIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 2));
                medIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 3));
            }

            public override void Work(TokenSet ts) {
                var state = ts.MinTokenState;
                var sourceT = ts[sourceIP];
                // A MinTokenState of NotSet means at least one input has no value. No threshold is
                // computed, and the output keeps the source token's stream and index.
                if(state == TokenState.NotSet) {
                    resultOP.UpdateTokenNotSet(sourceT.Stream, sourceT.Index);
                } else {
                    var src = ts[sourceIP].GetValue((Matrix<byte>)null);
                    radius = ts[radiusIP].GetValue(RADIUS_DEF);
                    r = ts[rIP].GetValue(R_DEF);
                    useMedian = ts[medIP].GetValue(USE_MED_DEF);
                    if(src != null) {
                        int width = src.Width;
                        int height = src.Height;          
                        Matrix<byte> res = new Matrix<byte>(width, height, 0); 
                        byte[,] resMat = (byte[,])res;
                        for(int y = 0; y < height; y++) {
                            for(int x = 0; x < width; x++) {
                                float mean = useMedian ? src.Median(radius, x, y) : src.Mean(radius, x, y);
                                // Linear map around 128: with r = 40, a mean of 0 gives 40, a mean
                                // of 100 gives 40 + 0.6875 * 100 = 108.75, a mean of 128 gives
                                // 128, and a mean of 255 gives about 215.3. At r = 128 every pixel
                                // gets 128, and above 128 the slope turns negative.
                                mean = r + ((1.0f - r / 128.0f) * mean);
                                // Clamps before the cast, because a strongly negative or a large r
                                // can push the value outside the byte range.
                                if(mean < 0) { mean = 0; };
                                if(mean > 255) { mean = 255; };
                                resMat[x, y] = (byte)mean;
                            }
                        }
                        // The result carries the combined token state and the source token's
                        // stream and index.
                        resultOP.UpdateToken(res, state, sourceT.Stream, sourceT.Index);
                    } else {
                        resultOP.UpdateTokenNotSet(sourceT.Stream, sourceT.Index);
                    }
                }
            }

        #endregion

    }

}
