/*
 * Merges two input ports into one output. Each newly arrived token from a or b is queued. At most
 * one queued token is sent per Work call, and the node asks to be run again while tokens remain,
 * so both inputs reach out even when they arrive in the same call. Ports a, b and out share one
 * data type group.
 */
using System.Collections.Generic;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.Basic
{
    [StaticNodeInfo(typeof(NMerger), "GetNodeInfo")]
    public class NMerger : VisualNode
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute(Properties.Resources.NMerger_Caption, Properties.Resources.Group_Basis, Properties.Resources.NMerger_Description);
        }

        private readonly InPort iPa;
        private readonly InPort iPb;
        private readonly OutPort oP;

        /// <summary>
        /// First-in first-out store of tokens not yet forwarded; when both inputs arrive in one
        /// call, a's token is queued and sent before b's.
        /// </summary>
        private readonly Queue<Token> queue;

        public NMerger()
            : base(true, false)
        {
            InPortDataTypeGroup dtg = new InPortDataTypeGroup();

            iPa = new InPort(this, "a", dtg);
            iPb = new InPort(this, "b", dtg);
            oP = new OutPort(this, "out", dtg);

            queue = new Queue<Token>();
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            this.CustomAreaPicture = Properties.Resources.NMerger_pic;
            iPa.AttachExtension(new PortVisualization(PortOrientation.LEFT, 0));
            iPb.AttachExtension(new PortVisualization(PortOrientation.LEFT, 1));
        }

        public override void Work(TokenSet ts)
        {
            // Only tokens flagged as new are queued; an unchanged current token is not enqueued
            // again.
            if (iPa.IsCurrentTokenNew)
            {
                queue.Enqueue(iPa.CurrentToken);
            }
            if (iPb.IsCurrentTokenNew)
            {
                queue.Enqueue(iPb.CurrentToken);
            }
            // Example: if a and b both arrive, this call queues two tokens, sends a's and sets
            // Reactivate. The next call sends b's and does not set Reactivate again.
            if (queue.Count > 0)
            {
                oP.UpdateToken(queue.Dequeue());
                if (queue.Count > 0)
                {
                    Reactivate = true;
                }
            }
        }
    }
}
