/*
 * Supplies a cockpit extension whose value type is ControlTrigger and whose TriggerControl is
 * created once, on first CockpitControl access. It overrides neither OnStore nor OnRestore.
 */
using SoltaNor.Ext.Cockpit;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Cockpit
{
    public class TriggerCockpitExtension : TypedCockpitExtension<ControlTrigger>
    {
        private TriggerControl cockpitControl;

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                if (cockpitControl == null)
                {
                    cockpitControl = new TriggerControl();
                    // The control is linked to this extension before the sync context is updated
                    // with it.
                    cockpitControl.Extension = this;
                    UpdateSyncContext(new ControlSyncContext(cockpitControl));
                }

                return cockpitControl;
            }
        }
    }
}
