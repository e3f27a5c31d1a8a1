/*
 * Generic event data carrying the single item that was added or removed.
 */
using System;

namespace de.torriren.controls
{
    public class ItemEventArgs<T> : EventArgs
    {
        public T Item { get; private set; }

        public ItemEventArgs(T value)
        { Item = value; }
    }
}
