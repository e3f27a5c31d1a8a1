namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// A cockpit extension holding one value of type T.
    /// </summary>
    public abstract class TypedCockpitExtension<T> : CockpitExtension {
        private T value;

        public T Value {
            get { return this.value; }
        }

        protected override object ValueAsObject {
            get { return this.value; }
        }

        /// <summary>
        /// Takes the value and raises the value change (and, with AutoPublish, publishes it), also
        /// for an equal value: a trigger sends the same instance on every press.
        /// </summary>
        public void UpdateValue(T value) {
            this.value = value;
            this.OnValueChanged();
        }
    }
}
