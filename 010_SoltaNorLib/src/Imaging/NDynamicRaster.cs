/*
 * Resamples a byte image by a density map: each source pixel is moved to a target position, and
 * every target pixel becomes the average of all source pixels that land on it. Work reads the
 * ports and sizes source and target through SetDimensions. When no external density function is
 * connected, it builds per-pixel target column and row tables from running sums of the density
 * image. TransferPosition maps every source pixel through those tables or through the connected
 * function. The node also implements IDensityFunction, and it publishes either the incoming
 * function or itself on its function output. SetDimensions must run before the table builders,
 * because they read srcW and srcH.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;
using SoltaNor.Types.Base;

namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NDynamicRaster), "GetNodeInfo")]
    public class NDynamicRaster : VisualNode, IDensityFunction
    {
        /// <summary>
        /// The default factor of 1 keeps the target the same size as the overlapping source area.
        /// </summary>
        private const double DEF_DENSITY_FACTOR = 1d;
        private const bool DEF_CENTER = true;

        private readonly InPort sourceIP;
        private readonly InPort densityIP;
        private readonly InPort densityFactorIP;
        private readonly InPort densityFunctionIP;
        private readonly OutPort resultOP;
        private readonly OutPort densityFunctionOP;
        private readonly InPort centerIP;

        /// <summary>
        /// srcW/srcH are the area shared by the source and the density image; trgW/trgH are that
        /// area scaled by densityFactor and rounded up.
        /// </summary>
        private int srcW;
        private int srcH;
        private int trgW;
        private int trgH;
        private bool center;
        private double densityFactor;
        private IDensityFunction densityFunction;

        /// <summary>
        /// Per source pixel, the target column (xTransfer) and row (yTransfer); these are rebuilt
        /// by Work only when no density function is connected.
        /// </summary>
        private Matrix<int> xTransfer;
        private Matrix<int> yTransfer;
        /// <summary>
        /// Extents found by the last table build; maxX and maxY are one past the largest row or
        /// column total.
        /// </summary>
        private int minX;
        private int maxX;
        private int minY;
        private int maxY;

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Resources.NDynamicRaster_Caption,
                                         Resources.Group_Imaging,
                                         Resources.NDynamicRaster_Description);
        }

        public NDynamicRaster()
            : base(true, false)
        {
            this.sourceIP = new InPort(this, "source", typeof(Matrix<byte>));
            this.densityIP = new InPort(this, "densityImage", typeof(Matrix<byte>)) { IsMandatory = false };
            this.centerIP = new InPort(this, "center", typeof(bool));
            this.densityFactorIP = new InPort(this, "densityFactor", typeof(double));
            this.densityFunctionIP = new InPort(this, "inDensityFunction", typeof(IDensityFunction)) { IsMandatory = false };
            this.resultOP = new OutPort(this, "result", typeof(Matrix<byte>));
            this.densityFunctionOP = new OutPort(this, "outDensityFunction", typeof(IDensityFunction));

            this.IsSynchronizationModeChangeable = true;

            // Source, density image and density function arrive as stream tokens; centre and
            // factor are plain parameters.
            this.RegisterStreamInPorts(new[] { this.sourceIP, this.densityIP, this.densityFunctionIP });
            this.AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults(); // IMPORTANT TO BE CALLED FIRST!

            this.densityFactorIP.UpdateToken(new Token(DEF_DENSITY_FACTOR));
            this.centerIP.UpdateToken(new Token(DEF_CENTER));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            this.sourceIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
            this.densityIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 2));
            this.centerIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            this.densityFactorIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
            this.densityFunctionIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 3));
            this.resultOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 1));
            this.densityFunctionOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 1));
        }

        public override void Work(TokenSet ts)
        {
            // The two optional mapping inputs are left out of MinTokenState here; only the one
            // that actually supplies the mapping is merged back in further down.
            ts.ExcludeFromMinMaxCalculation(this.densityIP.Name, this.densityFunctionIP.Name);

            TokenState tokenState = ts.MinTokenState;

            // TOKENS
            Token sourceToken = ts[this.sourceIP];
            Matrix<byte> source = sourceToken.GetValue(default(Matrix<byte>));
            Token densityToken = ts[this.densityIP];
            Matrix<byte> density = densityToken.GetValue(default(Matrix<byte>));
            Token densityFunctionToken = ts[this.densityFunctionIP];
            this.densityFunction = densityFunctionToken.GetValue(default(IDensityFunction));
            this.densityFactor = ts[this.densityFactorIP].GetValue(DEF_DENSITY_FACTOR);
            this.center = ts[this.centerIP].GetValue(DEF_CENTER);

            // SetDimensions uses densityFactor, so it has to come after the factor is read above.
            this.SetDimensions(source, density);

            // Without a source, or without any mapping source, nothing is emitted and both outputs
            // keep their previous tokens.
            if (source != null && (density != null || this.densityFunction != null))
            {
                byte[,] srcDat = (byte[,]) source;
                // A connected function takes precedence over a density image even if both are
                // present.
                if (this.densityFunction == null)
                {
                    this.xTransfer = this.BuildXPositionMatrix(density);
                    this.yTransfer = this.BuildYPositionMatrix(density);
                }
                // The numerator sums grey values and the denominator counts hits. Using int avoids
                // byte overflow when many source pixels collapse onto one target pixel.
                Matrix<int> resultNumeratorMat = new Matrix<int>(this.trgW, this.trgH, 0);
                Matrix<int> resultDenominatorMat = new Matrix<int>(this.trgW, this.trgH, 0);

                int[,] resultNumeratorDataAccess = (int[,])resultNumeratorMat;
                int[,] resultDenominatorDataAccess = (int[,])resultDenominatorMat;

                for (int y = 0; y < this.srcH; y++)
                {
                    for (int x = 0; x < this.srcW; x++)
                    {
                        Point p = this.TransferPosition(x, y);

                        // Positions outside the target are dropped. This covers centring offsets
                        // and functions that map outside trgW by trgH.
                        if (p.X >= 0 && p.X < resultNumeratorMat.Width &&
                            p.Y >= 0 && p.Y < resultNumeratorMat.Height)
                        {
                            resultNumeratorDataAccess[p.X, p.Y] += srcDat[x, y];
                            resultDenominatorDataAccess[p.X, p.Y]++;
                        }
                    }
                }

                Matrix<byte> result = new Matrix<byte>(this.trgW, this.trgH, 0);
                byte[,] resultDataAccess = (byte[,])result;

                for (int y = 0; y < this.trgH; y++)
                {
                    for (int x = 0; x < this.trgW; x++)
                    {
                        // Target pixels hit by no source pixel stay 0. For example, a numerator of
                        // 300 over 2 hits gives 150, and the integer division truncates.
                        if (resultDenominatorDataAccess[x, y] > 0)
                            resultDataAccess[x, y] = (byte)(resultNumeratorDataAccess[x, y] / resultDenominatorDataAccess[x, y]);

                    }
                }

                // An incoming function is passed through with its own stream and index; otherwise
                // this node itself is published as the function, tied to the density token's
                // stream.
                if (this.densityFunction != null)
                {
                    tokenState = Token.Min(tokenState, this.densityFunctionIP.CurrentTokenState);
                    this.densityFunctionOP.UpdateToken(this.densityFunction, tokenState, densityFunctionToken.Stream, densityFunctionToken.Index);
                }
                else
                {
                    tokenState = Token.Min(tokenState, this.densityIP.CurrentTokenState);
                    this.densityFunctionOP.UpdateToken(this, tokenState, densityToken.Stream, densityToken.Index);
                }
                // The result carries the source token's stream and index, with the state lowered
                // by whichever mapping input was used.
                this.resultOP.UpdateToken(result, tokenState, sourceToken.Stream, sourceToken.Index);
            }
        }

        /// <summary>
        /// Walks each row left to right, adding density/255*factor for every pixel; the truncated
        /// running sum is that pixel's target column. With factor 1 and densities 255,128,128, the
        /// sums are 1, 1.50 and 2.00, giving columns 1, 1 and 2. Full density with factor 2
        /// advances two columns per pixel and leaves gaps that stay black.
        /// </summary>
        private Matrix<int> BuildXPositionMatrix(Matrix<byte> den)
        {
            byte[,] denDat = (byte[,]) den;
            Matrix<int> result = new Matrix<int>(this.srcW, this.srcH, 0);
            int[,] resDat = (int[,]) result;

            // With srcH of 0 no row runs, so minX stays Int32.MaxValue and maxX ends at 1.
            this.minX = Int32.MaxValue;
            this.maxX = 0;
            for (int y = 0; y < this.srcH; y++)
            {
                double ind = 0;
                for (int x = 0; x < this.srcW; x++)
                {
                    byte db = denDat[x, y];
                    double d = db/255d*this.densityFactor;
                    ind += d;
                    resDat[x, y] = (int) ind;
                }
                int lastIndex = (int) ind;
                if (lastIndex > this.maxX)
                    this.maxX = lastIndex;
                if (lastIndex < this.minX)
                    this.minX = lastIndex;
            }
            // Turns the largest row total into an exclusive upper bound.
            this.maxX++;

            return result;
        }

        /// <summary>
        /// Same scheme as the column table, but summed down each column top to bottom, and filling
        /// minY and maxY.
        /// </summary>
        private Matrix<int> BuildYPositionMatrix(Matrix<byte> den)
        {
            byte[,] denDat = (byte[,]) den;
            Matrix<int> result = new Matrix<int>(this.srcW, this.srcH, 0);
            int[,] resDat = (int[,]) result;

            this.minY = Int32.MaxValue;
            this.maxY = 0;
            for (int x = 0; x < this.srcW; x++)
            {
                double ind = 0;
                for (int y = 0; y < this.srcH; y++)
                {
                    byte db = denDat[x, y];
                    double d = db/255d*this.densityFactor;
                    ind += d;
                    resDat[x, y] = (int) ind;
                }
                int lastIndex = (int) ind;
                if (lastIndex > this.maxY)
                    this.maxY = lastIndex;
                if (lastIndex < this.minY)
                    this.minY = lastIndex;
            }
            this.maxY++;

            return result;
        }

        /// <summary>
        /// Taking the smaller of the two sizes keeps every index valid for both the source and the
        /// density image. A missing source yields a 0 by 0 target.
        /// </summary>
        private void SetDimensions(IMatrix<byte> source, IMatrix<byte> density)
        {
            if (source != null)
            {
                if (density != null)
                {
                    this.srcW = Math.Min(source.Width, density.Width);
                    this.srcH = Math.Min(source.Height, density.Height);
                }
                else
                {
                    this.srcW = source.Width;
                    this.srcH = source.Height;
                }
            }
            else
            {
                this.srcW = this.srcH = 0;
            }

            // Rounding up keeps fractional sizes, for example 101*0.5=50.5 becomes 51 target
            // columns.
            this.trgW = (int) Math.Ceiling(this.srcW*this.densityFactor);
            this.trgH = (int) Math.Ceiling(this.srcH*this.densityFactor);
        }

        /// <summary>
        /// Requires tables built for the current srcW and srcH unless a function is connected.
        /// Centring shifts each row by half the space its last pixel leaves unused: trgW 100 with a
        /// row ending at column 60 shifts that row by 20. Rows ending past trgW get a negative
        /// shift.
        /// </summary>
        public Point TransferPosition(int x, int y)
        {
            if (this.densityFunction != null)
                return this.densityFunction.TransferPosition(x, y);

            int px = this.xTransfer[x, y];
            int py = this.yTransfer[x, y];
            if (this.center)
            {
                int dX = this.xTransfer[this.srcW - 1, y];
                int dY = this.yTransfer[x, this.srcH - 1];
                px += (this.trgW - dX)/2;
                py += (this.trgH - dY)/2;
            }

            return new Point(px, py);
        }

        /// <summary>
        /// The four extents forward to the connected function when there is one; otherwise they
        /// return the values from the last table build.
        /// </summary>
        public int MinX
        {
            get
            {
                if (this.densityFunction == null)
                    return this.minX;

                return this.densityFunction.MinX;
            }
        }

        public int MaxX
        {
            get
            {
                if (this.densityFunction == null)
                    return this.maxX;

                return this.densityFunction.MaxX;
            }
        }

        public int MinY
        {
            get
            {
                if (this.densityFunction == null)
                    return this.minY;

                return this.densityFunction.MinY;
            }
        }

        public int MaxY
        {
            get
            {
                if (this.densityFunction == null)
                    return this.maxY;

                return this.densityFunction.MaxY;
            }
        }
    }
}
