namespace SoltaNor.Core {
    /// <summary>
    /// The <see cref="Affection"/> enumeration lists the possible changes
    /// of a port's connection state.
    /// </summary>
    public enum Affection {
        /// <summary>
        /// The affected port has be connected.
        /// </summary>
        Added,
        /// <summary>
        /// The afeeced port was disconnected.
        /// </summary>
        Removed
    }
}
