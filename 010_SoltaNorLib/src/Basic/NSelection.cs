/*
 * Forwards either the inTrue or the inFalse token to out, chosen by the truth of the cond token as
 * decided by LogicTools.GenerateDescision. lastDecision and lastNotSet remember the previous call,
 * so out is updated only when the branch changes, the chosen input has a new token, or cond has
 * just become set again. When cond is NotSet, out is cleared to NotSet. The picture switches
 * between an on and an off image following lastDecision.
 */
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.Basic
{
    [StaticNodeInfo(typeof(NSelection), "GetNodeInfo")]
    public class NSelection : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Properties.Resources.NSelection_Caption, Properties.Resources.Group_Basis, Properties.Resources.NSelection_Description);
        }

        private readonly InPort iPcond;
        private readonly InPort iPt;
        private readonly InPort iPf;
        private readonly OutPort oP;

        /// <summary>
        /// Branch chosen on the last call with a set cond; it starts false, matching the off
        /// picture.
        /// </summary>
        private bool lastDecision;
        /// <summary>
        /// True before the first set cond and again whenever cond goes NotSet, which forces the
        /// next set cond to relay unconditionally.
        /// </summary>
        private bool lastNotSet;

        public NSelection()
            : base(true, false)
        {
            InPortDataTypeGroup dtg = new InPortDataTypeGroup();

            // cond accepts the types LogicTools handles, plus object, which LogicTools treats as
            // true when not null.
            iPcond = new InPort(this, "cond", typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(object));
            iPt = new InPort(this, "inTrue", dtg);
            iPf = new InPort(this, "inFalse", dtg);
            oP = new OutPort(this, "out", dtg);

            AttachExtension(new InPortPersistenceExt());

            lastNotSet = true;
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            UpdateCustomAreaPicture();

            iPf.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            iPt.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
            iPcond.AttachExtension(new PortVisualization(PortOrientation.LEFT, 2));
        }

        private void UpdateCustomAreaPicture()
        {
            CustomAreaPicture = lastDecision ? Properties.Resources.NSelection_pic_on : Properties.Resources.NSelection_pic_off;
        }

        public override void Work(TokenSet ts)
        {
            Token condT = ts[iPcond];

            if (condT.State != TokenState.NotSet)
            {
                bool descision = LogicTools.GenerateDescision(condT.Value);
                InPort toRelay = descision ? iPt : iPf;
                // Example: cond stays true and only inFalse changes. The decision equals
                // lastDecision, inTrue is not new and lastNotSet is false, so nothing is sent.
                if (lastNotSet || descision != lastDecision || toRelay.IsCurrentTokenNew)
                {
                    oP.UpdateToken(toRelay.CurrentToken);
                }
                if (descision != lastDecision)
                {
                    lastDecision = descision;
                    // The picture is refreshed here only once a visualization exists; otherwise
                    // InitVisualization sets it from lastDecision.
                    if (NodeVisualization != null)
                    {
                        UpdateCustomAreaPicture();
                    }
                }
                lastNotSet = false;
                return;
            }
            lastNotSet = true;
            // Clearing only when out is still set avoids sending a repeated NotSet.
            if (oP.CurrentTokenState != TokenState.NotSet)
            {
                oP.UpdateTokenNotSet();
            }
        }
    }
}
