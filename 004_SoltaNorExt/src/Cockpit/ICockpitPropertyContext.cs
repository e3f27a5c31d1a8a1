namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// The type-independent part of a cockpit property, shared by all its instances.
    /// </summary>
    public interface ICockpitPropertyContext {
        string Name { get; }

        int SortIndex { get; }

        object DefaultValueAsObject { get; }
    }
}
