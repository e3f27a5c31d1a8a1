using System;

namespace SoltaNor.Core
{
    /// <summary>
    /// EventArgs class to hold designated flag data.
    /// </summary>
    public class GraphFlagChangedEventArgs : EventArgs
    {
        #region private fields
        private readonly string name;
        private readonly TokenState state;
        #endregion private fields

        #region constructor
        /// <summary>
        /// Constructs a new instance of <see cref="GraphFlagChangedEventArgs"/>.
        /// </summary>
        /// <param name="flag">flag instance that just changed its state</param>
        public GraphFlagChangedEventArgs(IFlag flag)
        {
            // The flag's name and state are copied when the event is created, so they do not
            // follow later changes to the flag.
            name = flag.FlagName;
            state = flag.FlagState;
        }
        #endregion constructor

        #region public properties
        /// <summary>
        /// Gets the changed flags name.
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets the changed flags new state.
        /// </summary>
        public TokenState State { get { return state; } }
        #endregion public properties
    }
}
