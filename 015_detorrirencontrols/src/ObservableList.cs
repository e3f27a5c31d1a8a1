/*
 * Wraps a List<T> and raises ItemAdded or ItemRemoved for each affected item, then one ListChanged
 * per operation. Range operations change the list first and raise the per-item events afterwards,
 * so handlers see the finished list. Calls that remove nothing, such as Remove of an absent item
 * or Clear on an empty list, raise no events. Reads go straight to the inner list. The indexer has
 * no setter, so an item can only be replaced by a remove followed by an insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace de.torriren.controls
{
    public class ObservableList<T> : ICollection<T>
    {
        public event EventHandler ListChanged;

        public event EventHandler<ItemEventArgs<T>> ItemAdded;

        public event EventHandler<ItemEventArgs<T>> ItemRemoved;

        private readonly List<T> items;

        public ObservableList()
        {
            items = new List<T>();
        }

        public ObservableList(int capacity)
        {
            items = new List<T>(capacity);
        }

        protected void OnListChanged()
        {
            if (ListChanged != null) ListChanged(this, new EventArgs());
        }

        protected virtual void OnAdded(T item)
        {
            if (ItemAdded != null) ItemAdded(this, new ItemEventArgs<T>(item));
        }

        protected virtual void OnRemoved(T item)
        {
            if (ItemRemoved != null) ItemRemoved(this, new ItemEventArgs<T>(item));
        }

        public void Add(T newItem)
        {
            items.Add(newItem);
            OnAdded(newItem);
            OnListChanged();
        }

        public void AddRange(IEnumerable<T> newItems)
        {
            // Items are buffered so that ItemAdded fires only after the whole range is in the
            // list.
            List<T> addedItems = new List<T>();
            foreach (T item in newItems)
            {
                items.Add(item);
                addedItems.Add(item);
            }
            foreach (T item in addedItems) OnAdded(item);
            OnListChanged();
        }

        public void Insert(int index, T newItem)
        {
            items.Insert(index, newItem);
            OnAdded(newItem);
            OnListChanged();
        }

        public void InsertRange(int index, IEnumerable<T> newItems)
        {
            // Enumerates the source once into a buffer, so the items inserted are the same ones
            // reported.
            List<T> addedItems = new List<T>();
            foreach (T item in newItems)
            {
                addedItems.Add(item);
            }
            items.InsertRange(index, addedItems);
            foreach (T item in addedItems) OnAdded(item);
            OnListChanged();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copying stops at the end of the target array instead of throwing, and any further
            // items are not copied.
            for (int n = 0; n < Count; n++)
            {
                if (arrayIndex + n >= array.Length) break;
                array[arrayIndex + n] = items[n];
            }
        }

        public bool Remove(T item)
        {
            bool result = items.Remove(item);
            if (result)
            {
                OnRemoved(item);
                OnListChanged();
            }
            return result;
        }

        public void RemoveRange(int index, int count)
        {
            // Removed items are copied out before RemoveRange so they can still be reported
            // afterwards. For example, index 2 with count 3 reports the former items 2, 3 and 4.
            T[] removedItems = new T[count];
            items.CopyTo(index, removedItems, 0, count);
            items.RemoveRange(index, count);
            foreach (T item in removedItems) OnRemoved(item);
            OnListChanged();
        }

        public void RemoveAt(int index)
        {
            // Read before removal so that ItemRemoved can report it.
            T item = items[index];
            items.RemoveAt(index);
            OnRemoved(item);
            OnListChanged();
        }

        public void Clear()
        {
            if (Count > 0)
            {
                T[] removedItems = new T[items.Count];
                items.CopyTo(removedItems);
                items.Clear();
                foreach (T item in removedItems) OnRemoved(item);
                OnListChanged();
            }
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get
            {
                return items[index];
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Runs the action directly on the inner list and raises no events.
        /// </summary>
        public void ForEach(Action<T> action)
        {
            items.ForEach(action);
        }
    }
}
