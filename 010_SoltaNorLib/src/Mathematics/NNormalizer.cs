/*
 * Rescales each cell of an incoming IMDO<double> linearly from an input range into an output
 * range, and publishes itself on the output port as the rescaled view. Work reads all ports into
 * fields, derives min, max and the scale factor f, and then sends this node as the output token.
 * Later GetValue calls read the source through those fields, so results reflect whatever source
 * and range the most recent Work stored. The input range comes either from the data
 * (autoMin/autoMax) or from the inMin/inMax ports, and the optional ports fall back to the
 * constants below.
 */
#region Using Directives

using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Lib.Properties;

#endregion

namespace SoltaNor.Lib.Mathematics
{
    [StaticNodeInfo(typeof(NNormalizer), "GetNodeInfo")]
    public class NNormalizer : VisualNode, IMDO<double>
    {

        #region Constants

        /// <summary>
        /// Defaults used both to seed the optional ports and as fallbacks when a port token has no
        /// value; together they map the data's own range onto 0..1.
        /// </summary>
        private const bool AUTO_MIN_DEF = true;
        private const bool AUTO_MAX_DEF = true;
        private const double IN_MIN_DEF = 0;
        private const double IN_MAX_DEF = 1;
        private const double OUT_MIN_DEF = 0;
        private const double OUT_MAX_DEF = 1;

        #endregion

        readonly InPort srcIP;
        readonly OutPort resOp;

        readonly InPort autoMinIP;
        readonly InPort autoMaxIP;
        readonly InPort inMinIP;
        readonly InPort inMaxIP;
        readonly InPort outMinIP;
        readonly InPort outMaxIP;

        bool autoMin = AUTO_MIN_DEF;
        bool autoMax = AUTO_MAX_DEF;
        double inMin = IN_MIN_DEF;
        double inMax = IN_MAX_DEF;
        double outMin = OUT_MIN_DEF;
        double outMax = OUT_MAX_DEF;

        /// <summary>
        /// State set by Work and read by the IMDO&lt;double&gt; members: the wrapped data, the
        /// effective input range and the scale (outMax - outMin) / (max - min).
        /// </summary>
        IMDO<double> source;
        double min;
        double max;
        double f;


        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Resources.NNormalizer_Caption,
                Resources.Group_Math,
                Resources.NNormalizer_Description);
        }

        public NNormalizer()
            : base(true, false)
        {
            srcIP = new InPort(this, "input", typeof(IMDO<double>));
            resOp = new OutPort(this, "output", typeof(IMDO<double>));

            autoMinIP = new InPort(this, "autoMin", typeof(bool));
            autoMinIP.IsMandatory = false;

            autoMaxIP = new InPort(this, "autoMax", typeof(bool));
            autoMaxIP.IsMandatory = false;

            inMinIP = new InPort(this, "inMin", typeof(double));
            inMinIP.IsMandatory = false;

            inMaxIP = new InPort(this, "inMax", typeof(double));
            inMaxIP.IsMandatory = false;

            outMinIP = new InPort(this, "outMin", typeof(double));
            outMinIP.IsMandatory = false;

            outMaxIP = new InPort(this, "outMax", typeof(double));
            outMaxIP.IsMandatory = false;


            AttachExtension(new InPortPersistenceExt());
        }



        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            autoMinIP.UpdateToken(new Token(AUTO_MIN_DEF));
            autoMaxIP.UpdateToken(new Token(AUTO_MAX_DEF));
            inMinIP.UpdateToken(new Token(IN_MIN_DEF, TokenState.Valid));
            inMaxIP.UpdateToken(new Token(IN_MAX_DEF));
            outMinIP.UpdateToken(new Token(OUT_MIN_DEF, TokenState.Valid));
            outMaxIP.UpdateToken(new Token(OUT_MAX_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            srcIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));

            autoMinIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 10));
            autoMaxIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 11));
            inMinIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 12));
            inMaxIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 13));
            outMinIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 14));
            outMaxIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 15));
        }



        private void GrabInput(TokenSet ts)
        {
            autoMin = ts[autoMinIP].GetValue<bool>(AUTO_MIN_DEF);
            autoMax = ts[autoMaxIP].GetValue<bool>(AUTO_MAX_DEF);
            inMin = ts[inMinIP].GetValue<double>(IN_MIN_DEF);
            inMax = ts[inMaxIP].GetValue<double>(IN_MAX_DEF);
            outMin = ts[outMinIP].GetValue<double>(OUT_MIN_DEF);
            outMax = ts[outMaxIP].GetValue<double>(OUT_MAX_DEF);

            source = ts[srcIP].GetValue<IMDO<double>>(null);
        }




        public override void Work(TokenSet ts)
        {
            GrabInput(ts);

            if (source != null)
            {
                // With autoMin or autoMax the bound is scanned from the whole source on every Work
                // call; otherwise the configured port value is used.
                min = autoMin ? NumericTools.Min(source) : inMin;
                max = autoMax ? NumericTools.Max(source) : inMax;
                // Keeps the divisor positive: a constant range such as min = max = 5 becomes 5..6,
                // and inverted manual bounds are handled the same way, so f stays finite.
                if (max <= min) max = min + 1;

                // Example: min 2, max 10 and output 0..1 give f = 1 / 8, so a cell of 6 maps to (6
                // - 2) * 0.125 + 0 = 0.5.
                f = (outMax - outMin) / (max - min);

                // The token value is this node itself, so consumers read normalized cells through
                // GetValue instead of receiving a separate matrix.
                resOp.UpdateToken(
                    this,
                    ts.MinTokenState,
                    ts.StreamOfSet,
                    ts.IndexOfSet);
            }
            else
            {
                // Without a source the output is marked as not set for this stream and index,
                // while min, max and f keep their previous values.
                resOp.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        public int DimensionCount
        {
            // Dimensions and sizes pass straight through from the source, so the normalized view
            // has the same shape; without a source it reports zero.
            get { return source == null ? 0 : source.DimensionCount; }
        }

        public int GetSize(int dimension)
        {
            return source == null ?
                0
                :
                source.GetSize(dimension);
        }

        public double GetValue(params int[] addr)
        {
            if (source == null) return 0;

            double cell = source.GetValue(addr);

            // Cells outside min..max are clamped first, so results lie between outMin and outMax;
            // with the earlier example a cell of 12 becomes 10 and maps to 1.
            if (cell > max) cell = max;
            if (cell < min) cell = min;

            cell -= min;

            return cell * f + outMin;
        }

        public object GetValueAsObject(params int[] addr)
        {
            // Boxes the normalized double for callers that work with untyped cells.
            return GetValue(addr);
        }
    }
}
