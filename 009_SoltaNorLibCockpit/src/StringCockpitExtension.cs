/*
 * Extends the typed cockpit extension for string values with a maximum length and a multiline
 * flag, listed after the base properties. It lazily builds one StringControl bound to itself and
 * stores and restores the current text under the "value" key. A restored value is published at
 * once when AutoPublish is off.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Cockpit
{
    public class StringCockpitExtension : TypedCockpitExtension<string>
    {
        public readonly CockpitPropertyInstance<int> MaxLength =
			new CockpitPropertyInstance<int>(maxLengthProperty);

        public readonly CockpitPropertyInstance<bool> Multiline =
			new CockpitPropertyInstance<bool>(multilineProperty);

        private StringControl cockpitControl;

        private static readonly CockpitProperty<int> maxLengthProperty =
            new CockpitProperty<int>("maxLength", 0, CockpitPersistence.ReadInt32, CockpitPersistence.WriteInt32, 10);

        private static readonly CockpitProperty<bool> multilineProperty =
            new CockpitProperty<bool>("multiline", false, CockpitPersistence.ReadBoolean, CockpitPersistence.WriteBoolean, 11);

        public StringCockpitExtension()
        {
			// empty
        }

        private IEnumerable<ICockpitPropertyInstance> BaseProperties
        {
            get
            {
                return base.GetProperties();
            }
        }

        public override IEnumerable<ICockpitPropertyInstance> GetProperties()
        {
            foreach (ICockpitPropertyInstance property in this.BaseProperties)
                yield return property;

            // Base properties come first, then MaxLength and then Multiline.
            yield return MaxLength;
            yield return Multiline;
        }

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                // Built only on first access, and its ControlSyncContext is passed to
                // UpdateSyncContext only then; later reads reuse the same control.
                if (this.cockpitControl == null)
                {
                    this.cockpitControl = new StringControl { Extension = this };

                    base.UpdateSyncContext(new ControlSyncContext(this.cockpitControl));
                }

                return this.cockpitControl;
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            // Base data goes first, then the text under "value".
            base.OnStore(pw);

            pw.WriteProperty("value", this.Value);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            // A missing "value" entry leaves Value unchanged and triggers no publish.
            if (pr.ContainsProperty("value"))
            {
                // Falls back to the current Value; AutoPublish is checked after base.OnRestore has
                // run.
                base.UpdateValue(pr.ReadPropertyAsString("value", this.Value));

                // when autopublish is off, publish immediatly
                if (!AutoPublish.Value)
                    this.OnValuePublishing();
            }
        }
    }
}
