/*
 * Turns a byte matrix into a black-and-white mask: pixels at or above a byte threshold become 255
 * and all others 0. The threshold port starts at 127 through OnInitPortDefaults and reads as 127
 * when it holds no value. If the token set is NotSet or the source matrix is null, a NotSet result
 * is emitted at the source token's stream and index.
 */
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using SoltaNor.Types.Base;


namespace SoltaNor.Lib.Imaging
{
    [StaticNodeInfo(typeof(NGlobalSegmentation), "GetNodeInfo")]
    public class NGlobalSegmentation : VisualNode
    {
        private const byte THRESHOLD_DEF = 127;

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(
                Properties.Resources.NGlobalSegmentation_Caption,
                Properties.Resources.Group_Imaging,
                Properties.Resources.NGlobalSegmentation_Description);
        }

        #region Ports

        private readonly InPort sourceIP;
        private readonly InPort threshIP;

        private readonly OutPort resultOP;

        #endregion

        public NGlobalSegmentation()
            : base(true, false)
        {
            // 'source'
            sourceIP = new InPort(this, "source", typeof(Matrix<byte>));
            // 'threshold'
            threshIP = new InPort(this, "threshold", typeof(byte));

            // 'result'
            resultOP = new OutPort(this, "result", typeof(Matrix<byte>));

            AttachExtension(new InPortPersistenceExt());
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();

            // Seeds the threshold, so the node works even when nothing is connected to that port.
            threshIP.UpdateToken(new Token(THRESHOLD_DEF));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            threshIP.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
        }

        public override void Work(TokenSet ts)
        {
            TokenState tsTokenState = ts.MinTokenState;
            Token sourceToken = ts[sourceIP];

            // This checks the minimum state of the whole set, not only the source token.
            if (tsTokenState == TokenState.NotSet)
            {
                resultOP.UpdateTokenNotSet(sourceToken.Stream, sourceToken.Index);
                return;
            }

            Matrix<byte> source = sourceToken.GetValue<Matrix<byte>>(null);

            if (source != null)
            {
                int w = source.Width;
                int h = source.Height;

                byte t = ts[threshIP].GetValue<byte>(THRESHOLD_DEF);
                Matrix<byte> result = new Matrix<byte>(w, h, 0);

                byte[,] src = source;
                byte[,] res = result;

                for (int y = 0; y < h; ++y)
                {
                    for (int x = 0; x < w; ++x)
                    {
                        // With t = 127, a pixel of 127 becomes 255 and one of 126 becomes 0; with
                        // t = 0, every pixel becomes 255.
                        res[x, y] = src[x, y] >= t ? byte.MaxValue : byte.MinValue;
                    }
                }

                resultOP.UpdateToken(result,
                                             tsTokenState,
                                             sourceToken.Stream, sourceToken.Index);
            }
            else
            {
                resultOP.UpdateTokenNotSet(sourceToken.Stream, sourceToken.Index);
            }
        }

    }
}
