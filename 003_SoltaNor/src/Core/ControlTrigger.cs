namespace SoltaNor.Core
{
    /// <summary>
    /// Trigger to allow global control over all graphs.
    /// </summary>
    public class ControlTrigger
    {
        /// <summary>
        /// Pseudo-Singleton pattern: private constructor only.
        /// </summary>
        private ControlTrigger() { }



        /// <summary>
        /// Gets the one-and-only ControlTrigger instance.
        /// </summary>
        public static ControlTrigger Instance { get { return singleton; } }

        /// <summary>
        /// Created eagerly when the type is initialised. Instance always returns this same object.
        /// </summary>
        private static readonly ControlTrigger singleton = new ControlTrigger();
    }
}
