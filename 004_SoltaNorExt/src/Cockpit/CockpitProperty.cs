namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// Represents a new type of a property for a cockpit extension.
    /// </summary>
    public class CockpitProperty<T> : ICockpitPropertyContext {
        /// <summary>
        /// Name of the property.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Default value for the property; initialized via constructor.
        /// </summary>
        public T DefaultValue { get; private set; }

        /// <summary>
        /// The default is boxed for use by callers that do not know T, such as port token creation.
        /// </summary>
        public object DefaultValueAsObject {
            get { return DefaultValue; }
        }

        public CockpitPropertyReader<T> ReadMethod { get; private set; }

        public CockpitPropertyWriter<T> WriteMethod { get; private set; }

        /// <summary>
        /// The sort index is used as the port position in the node view; lower values sit higher.
        /// </summary>
        public int SortIndex { get; private set; }

        /// <summary>
        /// Constructor simply initializes every field of the class.
        /// </summary>
        public CockpitProperty(string name, T defaultValue, CockpitPropertyReader<T> readMethod, CockpitPropertyWriter<T> writeMethod, int sortIndex) {
            this.Name           = name;
            this.DefaultValue   = defaultValue;
            this.ReadMethod     = readMethod;
            this.WriteMethod    = writeMethod;
            this.SortIndex      = sortIndex;
        }
    }
}
