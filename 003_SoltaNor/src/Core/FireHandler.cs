namespace SoltaNor.Core {
    /// <summary>
    /// Represents a method, that will handle the fire event
    /// of a source port.
    /// </summary>
    public delegate void FireHandler(OutPort oP, Token token);
}
