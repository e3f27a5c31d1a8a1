namespace SoltaNor.Core {

    /// <summary>
    /// This interface declares members for state evalutation of a generic flag.
    /// </summary>
    public interface IFlag {

        /// <summary>
        /// The unique name of the flag.
        /// </summary>
        string FlagName { get; }

        /// <summary>
        /// The current value of the flag.
        /// </summary>
        TokenState FlagState { get; }
    }
}
