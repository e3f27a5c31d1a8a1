using SoltaNor.Model;
using System;

namespace SoltaNor.Model
{
    /// <summary>
    /// Describes the event data that an event raiser can pass when adding or removing a child to a parent.
    /// </summary>
    /// <typeparam name="TParent">The parent type of this node.</typeparam>
    /// <typeparam name="TChild">The child type of this node.</typeparam>
    public class ChildEventArgs<TParent, TChild> : EventArgs
    {
        /// <summary>
        /// Gets the child node the operation was performed on.
        /// </summary>
        public TChild Child { get; private set; }

        /// <summary>
        /// Gets the parent node that the node is attached to.
        /// </summary>
        public TParent Parent { get; private set; }

        /// <summary>
        /// Both values are stored as given. No null check is made.
        /// </summary>
        public ChildEventArgs(TParent parent, TChild child)
        {
            Parent = parent;
            Child = child;
        }
    }
}
