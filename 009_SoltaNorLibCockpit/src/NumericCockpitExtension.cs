/*
 * Extends the typed cockpit extension for double values with range, display style and
 * decimal-place properties, listed after the base properties. It lazily builds one NumericControl
 * bound to itself and stores and restores the current value under the "value" key. A restored
 * value is published at once when AutoPublish is off.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SoltaNor.Ext.Cockpit;
using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Cockpit
{
    public class NumericCockpitExtension : TypedCockpitExtension<double>
    {
        /// <summary>
        /// The descriptors declared below are static, and static fields are initialized before any
        /// instance field initializer runs, so minProperty is already set here.
        /// </summary>
        public readonly CockpitPropertyInstance<double> Min = new CockpitPropertyInstance<double>(minProperty);

        public readonly CockpitPropertyInstance<double> Max = new CockpitPropertyInstance<double>(maxProperty);

        public readonly CockpitPropertyInstance<NumericStyle> Style = new CockpitPropertyInstance<NumericStyle>(styleProperty);

        public readonly CockpitPropertyInstance<byte> DecimalPlaces = new CockpitPropertyInstance<byte>(decimalPlacesProperty);

        private NumericControl cockpitControl;

        /// <summary>
        /// Defaults to 0, so with max defaulting to 100 a new extension spans 0 to 100.
        /// </summary>
        private static readonly CockpitProperty<double> minProperty = new CockpitProperty<double>("min", 0, CockpitPersistence.ReadDouble, CockpitPersistence.WriteDouble, 10);

        private static readonly CockpitProperty<double> maxProperty = new CockpitProperty<double>("max", 100, CockpitPersistence.ReadDouble, CockpitPersistence.WriteDouble, 11);

        private static readonly CockpitProperty<NumericStyle> styleProperty = new CockpitProperty<NumericStyle>("style", NumericStyle.Slider, CockpitPersistence.ReadEnum<NumericStyle>, CockpitPersistence.WriteEnum<NumericStyle>, 13);

        /// <summary>
        /// Stored as a byte, so the count ranges from 0 to 255; it defaults to 0.
        /// </summary>
        private static readonly CockpitProperty<byte> decimalPlacesProperty = new CockpitProperty<byte>("decimalPlaces", 0, CockpitPersistence.ReadByte, CockpitPersistence.WriteByte, 14);

        public NumericCockpitExtension()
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

            // Consumers see the properties in this order (Style, Min, Max, DecimalPlaces), which
            // differs from the order the fields are declared in.
            yield return Style;
            yield return Min;
            yield return Max;
            yield return DecimalPlaces;
        }

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                // Created only on first access, and the sync context is bound only then; later
                // reads return the same instance.
                if (this.cockpitControl == null)
                {
                    this.cockpitControl = new NumericControl { Extension = this };

                    base.UpdateSyncContext(new ControlSyncContext(this.cockpitControl));
                }

                return this.cockpitControl;
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            // Base data is written before "value", the same order OnRestore reads it in.
            base.OnStore(pw);

            pw.WriteProperty("value", this.Value);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            // With no stored value, Value stays as it is and nothing is published.
            if (pr.ContainsProperty("value"))
            {
                // The current Value serves as the fallback for ReadPropertyAsDouble; AutoPublish
                // is checked only after base.OnRestore has run.
                base.UpdateValue(pr.ReadPropertyAsDouble("value", this.Value));

                // when autopublish is off, publish immediatly
                if (!AutoPublish.Value)
                    this.OnValuePublishing();
            }
        }
    }
}
