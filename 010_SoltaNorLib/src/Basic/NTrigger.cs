/*
 * Manual boolean toggle. Each default command flips value, updates the picture when drawn, sends
 * the new value on the output and activates the node. value is stored and restored with the graph,
 * and after a restore it is sent again so the output reflects the saved state. Work does nothing
 * because the output is driven by the command, not by inputs.
 */
using System.Windows.Forms;
using SoltaNor.Ext.Visual;
using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Basic
{
    [ResourceNodeInfo("Basis")]
    public class NTrigger : VisualNode
    {
        private readonly OutPort oP;
        private bool value;

        public NTrigger()
            : base(true, false)
        {
            oP = new OutPort(this, "value", typeof(bool));
        }

        public override void OnInitPortDefaults()
        {
            // The output starts false, matching the initial value field.
            oP.UpdateToken(false);
        }

        public override void OnDefaultCommand()
        {
            value = !value;

            if (NodeVisualization != null)
            {
                UpdateCustomAreaPicture();
            }
            Trigger();
        }

        private void UpdateCustomAreaPicture()
        {
            CustomAreaPicture = value ? Properties.Resources.NTrigger_pic_on : Properties.Resources.NTrigger_pic_off;
        }

        private void Trigger()
        {
            oP.UpdateToken(value);
            Activate();
        }

        public override void Work(TokenSet ts)
        {
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            pw.WriteProperty("value", value);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            // A missing property reads as false.
            value = pr.ReadPropertyAsBoolean("value", false);
            if (NodeVisualization != null)
            {
                UpdateCustomAreaPicture();
            }

            oP.UpdateToken(value);
        }

        protected override void InitVisualization(NodeVisualization nVis)
        {
            UpdateCustomAreaPicture();
        }
    }
}
