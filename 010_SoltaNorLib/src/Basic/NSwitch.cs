/*
 * Routes the in token to outTrue or outFalse, depending on the truth of cond as decided by
 * LogicTools.GenerateDescision. The optional sendNS input, false by default, makes the node also
 * clear the other output to NotSet when it routes; otherwise the unused output keeps its last
 * token. When cond is NotSet, both outputs are cleared. lastDecision only tracks the branch for
 * repainting.
 */
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.Basic
{
    [ResourceNodeInfo("Basis")]
    public class NSwitch : VisualNode
    {
        /// <summary>
        /// Used when the sendNS token has no value.
        /// </summary>
        private const bool SEND_NS_DEF = false;

        private readonly InPort iPdata;
        private readonly InPort iPcond;
        private readonly InPort iPsendNS;
        private readonly OutPort trueOp;
        private readonly OutPort falseOp;

        private bool lastDecision;

        public NSwitch()
            : base(true, false)
        {
            iPdata = new InPort(this, "in");
            iPcond = new InPort(this, "cond", typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(object));
            iPsendNS = new InPort(this, "sendNS", typeof(bool));
            // sendNS need not be connected; Work then falls back to SEND_NS_DEF.
            iPsendNS.IsMandatory = false;
            trueOp = new OutPort(this, "outTrue", iPdata);
            falseOp = new OutPort(this, "outFalse", iPdata);

            AttachExtension(new InPortPersistenceExt());

            RegisterStreamInPorts(iPdata, iPcond);
        }

        public override void OnInitPortDefaults()
        {
            base.OnInitPortDefaults();
            // cond defaults to false, so with no other cond token data goes to outFalse.
            iPcond.UpdateToken(new Token(false, TokenState.Valid));
            iPsendNS.UpdateToken(new Token(false, TokenState.Valid));
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            UpdateCustomAreaPicture();

            iPdata.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            iPcond.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            iPsendNS.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));

            falseOp.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
            trueOp.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 1));
        }

        private void UpdateCustomAreaPicture()
        {
            CustomAreaPicture = lastDecision ? Properties.Resources.NSwitch_pic_on : Properties.Resources.NSwitch_pic_off;
        }

        public override void Work(TokenSet ts)
        {
            Token condT = ts[iPcond];
            Token dataT = ts[iPdata];
            bool sendNS = ts[iPsendNS].GetValue(SEND_NS_DEF);

            if (condT.State != TokenState.NotSet)
            {
                bool descision = LogicTools.GenerateDescision(condT.Value);
                if (descision)
                {
                    trueOp.UpdateToken(dataT);
                    // Example: sendNS is true and cond switches from false to true. in goes to
                    // outTrue, and outFalse, still holding its earlier token, is reset to NotSet.
                    // With sendNS false, outFalse would keep that earlier token.
                    if (sendNS && falseOp.CurrentTokenState != TokenState.NotSet)
                    {
                        falseOp.UpdateTokenNotSet();
                    }
                }
                else
                {
                    falseOp.UpdateToken(dataT);
                    if (sendNS && trueOp.CurrentTokenState != TokenState.NotSet)
                    {
                        trueOp.UpdateTokenNotSet();
                    }
                }
                // The custom area is repainted only when the branch changes.
                if (descision != lastDecision)
                {
                    lastDecision = descision;
                    if (NodeVisualization != null)
                    {
                        SaveRepaintCustomArea();
                    }
                }
            }
            else
            {
                // A NotSet cond clears both outputs regardless of sendNS; each is cleared only if
                // still set, which avoids repeated NotSet tokens.
                if (trueOp.CurrentTokenState != TokenState.NotSet)
                {
                    trueOp.UpdateTokenNotSet();
                }
                if (falseOp.CurrentTokenState != TokenState.NotSet)
                {
                    falseOp.UpdateTokenNotSet();
                }
            }
        }
    }
}
