/*
 * Builds a threshold map for a byte image from local histograms. The image is split into a grid of
 * at most xRaster by yRaster cells, and one threshold is chosen per cell from the low-count ranges
 * of that cell's histogram. Each pixel then receives its cell's threshold or, with smoothing on, a
 * bilinear blend of four neighbouring cell thresholds. Work stores the grid size, cell size,
 * smoothing flag and per-cell thresholds in fields that CalcPixel reads. CalcPixel is therefore
 * only meaningful after Work has filled them for the current image.
 */
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Lib.Mathematics;
using SoltaNor.Model;
using SoltaNor.Types.Base;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Imaging {

    [StaticNodeInfo(typeof(NRasterHistoThreshold), "GetNodeInfo")]
    public class NRasterHistoThreshold:VisualNode {

        #region ---- Constants ----

            private const int X_RASTER_DEF = 4;

            private const int Y_RASTER_DEF = 4;

            private const bool SMOOTH_DEF = false;

        #endregion

        #region ---- NodeInfo ----

            public static NodeInfoAttribute GetNodeInfo() {
                return new NodeInfoAttribute(Resources.NRasterHistoThreshold_Caption, Resources.Group_Imaging, Resources.NRasterHistoThreshold_Description);
            }

        #endregion

        #region ---- Ports ----

            private readonly InPort bitmapIP;

            private readonly InPort xRasterIP;

            private readonly InPort yRasterIP;

            private readonly InPort smoothIP;

            private readonly OutPort bitmapOP;

        #endregion

        #region ---- Working Data ----

            private int srcW;

            private int srcH;

            private int xRaster;

            private int yRaster;

            /// <summary>
            /// Per-cell thresholds for the current image, sized rH by rW and indexed [row, column].
            /// </summary>
            private byte[,] tVals;

            /// <summary>
            /// Effective grid size after capping, which can be smaller than the requested xRaster
            /// and yRaster.
            /// </summary>
            private int rW;

            private int rH;

            /// <summary>
            /// Cell width and height in pixels as floats: srcW / rW and srcH / rH.
            /// </summary>
            private float dx;

            private float dy;

            private bool smooth;

        #endregion

        #region ---- Construction ----

            //Constructor    
            public NRasterHistoThreshold()
                : base(true, false) {
                bitmapIP = new InPort(this, "image", typeof(Matrix<byte>));
                xRasterIP = new InPort(this, "xRaster", typeof(int));
                yRasterIP = new InPort(this, "yRaster", typeof(int));
                smoothIP = new InPort(this, "smooth", typeof(bool));
                //
                bitmapOP = new OutPort(this, "thresholds", typeof(Matrix<byte>));
                //
                AttachExtension(new InPortPersistenceExt());
            }

        #endregion

        #region ---- INode interface ----

            public override void OnInitPortDefaults() {
                base.OnInitPortDefaults();
                xRasterIP.UpdateToken(new Token(X_RASTER_DEF));
                yRasterIP.UpdateToken(new Token(Y_RASTER_DEF));
                smoothIP.UpdateToken(new Token(SMOOTH_DEF));
            }
            
            protected override void InitVisualization(NodeVisualization nVis) {
                xRasterIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM,1));
                yRasterIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 2));
                smoothIP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 3));
            }

            public override void Work(TokenSet ts) {
                var state = ts.MinTokenState;
                var bitmapT = ts[bitmapIP];
                if(state != TokenState.NotSet) {
                    var src = bitmapT.GetValue<Matrix<byte>>(null);
                    var srcMat = (byte[,])src;
                    xRaster = ts[xRasterIP].GetValue(X_RASTER_DEF);
                    yRaster = ts[yRasterIP].GetValue(Y_RASTER_DEF);
                    smooth = ts[smoothIP].GetValue(SMOOTH_DEF);
                    //
                    if(src != null) {
                        srcW = src.Width;
                        srcH = src.Height;
                        //
                        rW = xRaster;
                        rH = yRaster;
                        // Caps the grid so each cell is at least 8 pixels wide. A 20-pixel-wide
                        // image with xRaster 4 gets 20/8 = 2 columns. Images narrower than 8
                        // pixels would give 0 columns, hence the lower bound of 1 below.
                        if(rW > srcW/8) {//prevent small rasters
                            rW = srcW/8;
                        }
                        if(rH > srcH/8) {//prevent small rasters
                            rH = srcH/8;
                        }
                        if(rW < 1) { rW = 1; }
                        if(rH < 1) { rH = 1; }
                        tVals = new byte[rH,rW];
                        // With 100 pixels over 3 cells, dx is 33.33. Cells start at 0, 33 and 66,
                        // each 33 wide, so column 99 falls into no cell's histogram.
                        dx = (float)srcW / (float)rW;
                        dy = (float)srcH / (float)rH;
                        //calculate raster thresholds
                        for(int gy = 0; gy < rH; gy++) {
                            for(int gx = 0; gx < rW; gx++) {
                                tVals[gy, gx] = CalcTreshholdFor(
                                    srcMat, 
                                    new Rectangle(
                                        (int)(gx * dx), 
                                        (int)(gy * dy), 
                                        (int)dx, 
                                        (int)dy));
                            }
                        }
                        //calculate result
                        var res = new Matrix<byte>(srcW,srcH,0);
                        var resMat = (byte[,])res;
                        for(int y = 0; y < srcH; y++) {
                            for(int x = 0; x < srcW; x++) {
                                // Every output pixel gets its threshold from CalcPixel, which
                                // reads the grid fields set above.
                                resMat[x, y] = CalcPixel(x, y);
                            }
                        }
                        //update out
                        bitmapOP.UpdateToken(res, state, bitmapT.Stream, bitmapT.Index);
                    } else {
                        bitmapOP.UpdateTokenNotSet(bitmapT.Stream, bitmapT.Index);
                    }
                } else {
                    bitmapOP.UpdateTokenNotSet(bitmapT.Stream, bitmapT.Index);
                }
            }

        #endregion

        #region ---- Helpers ----

        private byte CalcTreshholdFor(byte[,] src, Rectangle r) {
            var h = CalcHistogramm(src, r);
            //-- build dynamic threshold, based on the histogram minimum plus one percent of the area
            int hBasis = MathTools.Min(h) + (r.Width * r.Height)/100;
            //calc thresholds of all low ranges
            var tempThres = new System.Collections.Generic.List<byte>();
            int tempI = -1;
            // Bin 0 is not scanned. Each run of consecutive low bins contributes its midpoint: a
            // run from bin 100 up to 119, ended by bin 120, gives (120 - 100)/2 + 100 = 110.
            for(int hi = 1; hi < 256; hi++) {
                if(h[hi] <= hBasis) {
                    if(tempI == -1) {//temp start
                        tempI = hi;
                    }
                } else {
                    if(tempI != -1) {
                        tempThres.Add((byte)(((hi - tempI) / 2) + tempI));
                        tempI = -1;
                    }
                }
            }
            // A run still open after bin 255 is closed as if bin 256 had ended it. A run starting
            // at 200 gives (256 - 200)/2 + 200 = 228.
            if(tempI != -1) {//add last, if any
                tempThres.Add((byte)(((256 - tempI) / 2) + tempI));        
            }
            // Candidates are in ascending order, because runs are found from low bins to high.
            // Count/2 picks the middle one, or the upper of the two middle ones: with four
            // candidates it selects the third.
            return tempThres[tempThres.Count / 2];//return middle on range
        }

            private int[] CalcHistogramm(byte[,] src, Rectangle r) {
                var res = new int[256];
                // Rectangle.Right and Bottom are exclusive, so the loops cover exactly Width by
                // Height pixels, starting at Left and Top.
                for(int y = r.Top; y < r.Bottom; y++) {
                    for(int x = r.Left; x < r.Right; x++) {
                        res[src[x,y]]++;
                    }
                }
                return res;
            }

            private byte CalcPixel(int x, int y) {
                // Without smoothing, the cell index is the pixel coordinate divided by the cell
                // size, clamped to the grid. Pixels past the last full cell reuse the last cell.
                if(!smooth) {
                    //independet raster
                    int rx = (int)(x / dx); if(rx >= rW) { rx = rW - 1; }; if(rx < 0) { rx = 0; };
                    int ry = (int)(y / dy); if(ry >= rH) { ry = rH - 1; }; if(ry < 0) { ry = 0; };
                    return tVals[ry,rx];
                } else {
                    //interpolated thresholds
                    x -= (int)(dx / 2);
                    y -= (int)(dy / 2);

                    // After the half-cell shift, rx and ry name the cell whose centre lies at or
                    // before the pixel. rx1 and ry1 name the next cell, or the same one at the
                    // last column or row. With dx = 25, x = 30 becomes 18, so rx = 0, rx1 = 1 and
                    // xRest = 0.72: cell 1 weighs 0.72 and cell 0 weighs 0.28.
                    int rx = (int)(x / dx); 
                    int ry = (int)(y / dy); 
                    int rx1 = rx < rW - 1 ? rx + 1 : rx; 
                    int ry1 = ry < rH - 1 ? ry + 1 : ry; 
                    if(rx < 0) { rx = 0; };   if(rx >= rW) { rx = rW - 1; }; 
                    if(ry < 0) { ry = 0; };   if(ry >= rH) { ry = rH - 1; };
                    // C#'s remainder keeps the sign, so in the first half cell xRest is negative.
                    // For example, x = 5 becomes -7, giving rx = 0 and xRest = -0.28, which makes
                    // the blend extrapolate from cells 0 and 1.
                    float xRest = (x%dx)/dx; 
                    float yRest = (y%dy)/dy; 
                    
                    float val = tVals[ry, rx] * (1 - xRest) * (1 - yRest) +
                                tVals[ry, rx1] * xRest  * (1 - yRest) +
                                tVals[ry1, rx] * (1 - xRest) * yRest +
                                tVals[ry1, rx1] * xRest * yRest;

                    // Clamps before the cast, because extrapolated blends can leave the byte
                    // range.
                    if(val < 0) { val = 0; };
                    if(val > 255) { val = 255; };
                    return (byte)val;
                }
            }

        #endregion

    }

}
