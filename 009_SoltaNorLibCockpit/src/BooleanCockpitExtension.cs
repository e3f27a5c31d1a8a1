/*
 * Binds a boolean value to a cockpit control that is created on first access and persists the
 * value under the "value" property. OnStore writes the base state and then the value. OnRestore
 * reads the base state and then the value.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Cockpit
{
    public class BooleanCockpitExtension : TypedCockpitExtension<bool>
    {
        private BooleanControl cockpitControl;

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                // The control is built once, on first access, and the same instance is returned
                // afterwards. The sync context is updated only at that creation.
                if (cockpitControl == null)
                {
                    cockpitControl = new BooleanControl();
                    cockpitControl.Extension = this;
                    UpdateSyncContext(new ControlSyncContext(cockpitControl));
                }

                return cockpitControl;
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            pw.WriteProperty("value", Value);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            if (pr.ContainsProperty("value"))
            {
                // The current Value is the fallback passed to the read.
                UpdateValue(pr.ReadPropertyAsBoolean("value", Value));

                // The explicit OnValuePublishing call happens only when AutoPublish is off. With
                // it on, UpdateValue is the last step here.
                if (!AutoPublish.Value)
                    OnValuePublishing();
            }
        }
    }
}
