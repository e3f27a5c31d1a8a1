using SoltaNor.Persistence;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SoltaNor.Model
{
    /// <summary>
    /// Encapsulates the basic functionality of all parent objects.
    /// </summary>
    /// <typeparam name="TSelf">The concrete type of the parent object.</typeparam>
    /// <typeparam name="TChild">The concrete type of its childs.</typeparam>
    public abstract class ParentObject<TSelf, TChild> : ExtensibleObject<TSelf>, IParent<TSelf, TChild>
        where TSelf : class, IParent<TSelf, TChild>, IExtensible<TSelf>
        where TChild : class, IChild<TSelf, TChild>
    {
        /// <summary>
        /// Encapsulates the collection handling of the childs.
        /// </summary>
        private class MyCollection : ICollection<TChild>
        {
            #region readonly fields
            /// <summary>
            /// Backing list that the parent object reads and writes directly, bypassing the hooks
            /// on this collection when it needs to.
            /// </summary>
            internal readonly List<TChild> list;
            private readonly ParentObject<TSelf, TChild> parentObject;
            #endregion readonly fields

            #region constructor
            /// <summary>
            /// Constructs a new instance of <see cref="ParentObject&lt;TSelf, TChild&gt;.MyCollection"/>.
            /// </summary>
            /// <param name="parentObject">The <see cref="ParentObject&lt;TSelf, TChild&gt;"/> holding this collection.</param>
            public MyCollection(ParentObject<TSelf, TChild> parentObject)
            {
                list = new List<TChild>();
                this.parentObject = parentObject;
            }
            #endregion constructor

            #region ICollection<TChild> implementation
            /// <summary>
            /// Adds a child to the collection. Uses the event handling methods of parent object.
            /// </summary>
            /// <param name="item">The child object to add to the parent collection.</param>
            public void Add(TChild item)
            {
                // A false result from BeforeAddChild drops the add silently. With AutoChildId set,
                // the hook has already raised maxChildId by then.
                if (!parentObject.BeforeAddChild(item)) return;
                list.Add(item);
                // OnChildAdded runs only after the item is in the list, so the name-uniqueness
                // check it triggers sees the new child among its siblings.
                parentObject.OnChildAdded(item);
            }

            /// <summary>
            /// Checks, if the collection contains a specific child.
            /// The implementation simply uses <see cref="List&lt;T&gt;.Contains"/>.
            /// </summary>
            /// <param name="item">The child object to search for.</param>
            /// <returns><c>true</c>, if the child is contained in the collection, otherwise <c>false</c>.</returns>
            public bool Contains(TChild item) { return list.Contains(item); }

            /// <summary>
            /// Returns the number of childs in the collection. The implementation simply uses <see cref="List&lt;T&gt;.Count"/>.
            /// </summary>
            public int Count { get { return list.Count; } }

            /// <summary>
            /// Copies the collection to an array. The implementation simply uses <see cref="List&lt;T&gt;.CopyTo(T[], int)"/>.
            /// </summary>
            /// <param name="array">The array the contents of the collection should be copied to.</param>
            /// <param name="arrayIndex">A zero-based index in the target array.</param>
            public void CopyTo(TChild[] array, int arrayIndex) { list.CopyTo(array, arrayIndex); }

            /// <summary>
            /// The remove method uses the event handling methods of parent object.
            /// </summary>
            /// <param name="item">The child item to remove.</param>
            /// <returns>
            /// <c>true</c> if the child object was found and removed from the parent,
            /// otherwise <c>false</c>
            /// </returns>
            public bool Remove(TChild item)
            {
                // A veto from BeforeRemoveChild reports false, exactly as if the item was not
                // found.
                if (!parentObject.BeforeRemoveChild(item)) return false;
                bool result = list.Remove(item);
                // Only a child that was actually removed gets detached and has the removed event
                // raised.
                if (result) parentObject.OnChildRemoved(item);
                return result;
            }

            /// <summary>
            /// Removes all child objects from the parent and performs the proper
            /// event handling.
            /// </summary>
            public void Clear()
            {
                // The list is snapshotted and cleared before any OnChildRemoved call, so handlers
                // that read Children see it already empty.
                var childs = list.ToArray();
                list.Clear();

                if (childs.Length <= 0)
                    return;
                // BeforeRemoveChild is never consulted here, so Clear cannot be vetoed the way
                // Remove can.
                foreach (TChild item in childs)
                {
                    parentObject.OnChildRemoved(item);
                }
            }

            /// <summary>
            /// The implementation does not support read- only collections e.g. always returns false.
            /// </summary>
            public bool IsReadOnly { get { return false; } }
            #endregion ICollection<TChild> implementation

            #region IEnumerable<TChild> implementation
            /// <summary>
            /// Returns an enumerator that iterates through the collection.
            /// </summary>
            /// <returns>A <see cref="IEnumerator&lt;TChild&gt;"/> of the childs.</returns>
            public IEnumerator<TChild> GetEnumerator() { return list.GetEnumerator(); }
            #endregion IEnumerable<TChild> implementation

            #region IEnumerable implementation
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
            #endregion IEnumerable implementation
        }

        /// <summary>
        /// Dirtiness only travels upward. A child becoming clean never clears the parent's flag.
        /// </summary>
        private void Child_DirtyChanged(object sender, EventArgs e)
        {
            TChild child = (TChild)sender;
            if (child.Dirty) Dirty = true;
        }

        #region fields
        private readonly MyCollection children;
        private List<EventHandler<ChildEventArgs<TSelf, TChild>>> childAddedHandlers;
        private List<EventHandler<ChildEventArgs<TSelf, TChild>>> childRemovedHandlers;
        #endregion fields

        /// <summary>
        /// Key under which maxChildId is persisted. It is used only while AutoChildId is true.
        /// </summary>
        private const string MAX_CHILD_ID_PERSISTENCE_NAME = "maxChildId";
        private const int MAX_CHILD_ID_DEFAULT_VALUE = -1;

        protected bool AutoChildId { get; set; }

        /// <summary>
        /// Highest id handed out so far. It starts at -1, so the first auto id is 0. Ids are not
        /// reused after removal.
        /// </summary>
        private int maxChildId = MAX_CHILD_ID_DEFAULT_VALUE;

        #region constructors
        /// <summary>
        /// Constructs a new instance of <see cref="ParentObject&lt;TSelf, TChild&gt;"/>.
        /// Initializes the childs collection.
        /// </summary>
        protected ParentObject()
        {
            children = new MyCollection(this);
            // Automatic ids are on by default. Derived types that assign ids themselves switch
            // this off.
            AutoChildId = true;
        }

        protected override void OnDisposing()
        {
            if (children != null)
            {
                // The loop works on a snapshot because disposing a child may remove it from this
                // parent and change the list.
                foreach (TChild child in children.list.ToArray())
                {
                    if (child is IDisposable)
                        ((IDisposable)child).Dispose();
                }
            }
            base.OnDisposing();
        }
        #endregion constructors

        protected override void OnDirtyChanged()
        {
            // Only a transition to clean is pushed down to every child. Becoming dirty is not
            // propagated downward.
            if (!Dirty && children != null)
                foreach (TChild child in children) child.Dirty = false;

            base.OnDirtyChanged();
        }

        /// <summary>
        /// Adds a child with a specific id.
        /// </summary>
        /// <param name="childToAdd">The child to add.</param>
        /// <param name="id">The child's id.</param>
        /// <exception cref="ArgumentNullException">If the given child is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">If a child with the given id already exists in this scope.</exception>
        protected void AddChildWithId(TChild childToAdd, int id)
        {
            if (childToAdd == null)
                throw new ArgumentNullException("childToAdd");
            // The id check runs before BeforeAddChild, so a duplicate throws and never consumes an
            // auto id.
            if (ContainsChildWithId(id))
                throw new ArgumentException("Es existiert bereits ein Kindobjekt mit diesem Namen.", "childToAdd");
            // With AutoChildId on, BeforeAddChild assigns the next id, and the explicit id set on
            // the next line overwrites it. maxChildId has still been incremented by then.
            if (!BeforeAddChild(childToAdd))
                return;

            childToAdd.Id = id;

            // maxChildId is raised to cover the explicit id, so later auto ids stay above it. For
            // example, adding with id 10 makes the next auto id 11.
            if (id > maxChildId)
                maxChildId = id;

            // The add goes straight to the list rather than through MyCollection.Add, so
            // BeforeAddChild does not run a second time.
            children.list.Add(childToAdd);
            OnChildAdded(childToAdd);
        }

        #region event stuff
        /// <summary>
        /// Raised when a new child was added.
        /// </summary>
        public event EventHandler<ChildEventArgs<TSelf, TChild>> ChildAdded
        {
            add
            {
                // Duplicate subscriptions of the same delegate are ignored, so each handler is
                // called at most once per event.
                if (childAddedHandlers == null) childAddedHandlers = new List<EventHandler<ChildEventArgs<TSelf, TChild>>>();
                else if (childAddedHandlers.Contains(value)) return;
                childAddedHandlers.Add(value);
            }
            remove
            {
                if (childAddedHandlers == null || !childAddedHandlers.Contains(value)) return;
                childAddedHandlers.Remove(value);
                // The list is dropped once empty, so a null list means no subscribers.
                if (childAddedHandlers.Count == 0) childAddedHandlers = null;
            }
        }

        /// <summary>
        /// Called when a child object is about to be added to the collection.
        /// </summary>
        /// <param name="childToAdd">The child that shall be added.</param>
        /// <returns>If the child shall be added, otherwise <c>false</c>.</returns>
        protected virtual bool BeforeAddChild(TChild childToAdd)
        {
            if (AutoChildId)
            {
                // The id counter is incremented before assignment, so each auto-added child gets a
                // strictly larger id than any before it.
                maxChildId++;
                childToAdd.Id = maxChildId;
            }

            return true;
        }

        /// <summary>
        /// Called when a new child was successfully added to the collection.
        /// </summary>
        /// <param name="childToAdd">The child that was added.</param>
        protected virtual void OnChildAdded(TChild childToAdd)
        {
            // Parent must be set before MakeNameUnique, because the uniqueness check reads
            // Parent.Children.
            childToAdd.Parent = (TSelf)(object)this;
            childToAdd.DirtyChanged += Child_DirtyChanged;
            childToAdd.MakeNameUnique();

            if (childAddedHandlers != null)
            {
                ChildEventArgs<TSelf, TChild> e = new ChildEventArgs<TSelf, TChild>((TSelf)(object)this, childToAdd);
                // The handlers are iterated over a copy, so a handler may subscribe or unsubscribe
                // during the call.
                foreach (var handler in childAddedHandlers.ToArray())
                {
                    handler(this, e);
                }
            }
        }

        /// <summary>
        /// Raised when a new child was removed.
        /// </summary>
        public event EventHandler<ChildEventArgs<TSelf, TChild>> ChildRemoved
        {
            add
            {
                if (childRemovedHandlers == null) childRemovedHandlers = new List<EventHandler<ChildEventArgs<TSelf, TChild>>>();
                else if (childRemovedHandlers.Contains(value)) return;
                childRemovedHandlers.Add(value);
            }
            remove
            {
                if (childRemovedHandlers == null || !childRemovedHandlers.Contains(value)) return;
                childRemovedHandlers.Remove(value);
                if (childRemovedHandlers.Count == 0) childRemovedHandlers = null;
            }
        }

        /// <summary>
        /// Called when a child is about to be removed from the collection.
        /// </summary>
        /// <param name="childToRemove">The child that shall be removed.</param>
        /// <returns>If the child shall be removed, otherwise <c>false</c>.</returns>
        protected virtual bool BeforeRemoveChild(TChild childToRemove) { return true; }

        /// <summary>
        /// Called when a child was removed from the collection.
        /// </summary>
        /// <param name="childToRemove">The child that was removed.</param>
        protected virtual void OnChildRemoved(TChild childToRemove)
        {
            // Unsubscribing here keeps a detached child from marking this parent dirty later.
            childToRemove.DirtyChanged -= Child_DirtyChanged;
            childToRemove.Parent = null;
            // With automatic ids, a removed child loses its id (set to -1) so it can be given a
            // fresh one if added again.
            if (AutoChildId) childToRemove.Id = -1;

            if (childRemovedHandlers != null)
            {
                ChildEventArgs<TSelf, TChild> e = new ChildEventArgs<TSelf, TChild>((TSelf)(object)this, childToRemove);
                // The handlers are iterated over a copy, so a handler may subscribe or unsubscribe
                // during the call.
                foreach (var handler in childRemovedHandlers.ToArray())
                {
                    handler(this, e);
                }
            }
        }
        #endregion event stuff

        /// <summary>
        /// Gets the collection providing the children.
        /// </summary>
        public ICollection<TChild> Children { get { return children; } }

        /// <summary>
        /// Gets the child with the given id..
        /// </summary>
        /// <param name="id">The child's id.</param>
        /// <returns>The child with the specified id or <c>null</c>, if no such is found.</returns>
        public TChild this[int id]
        {
            get
            {
                foreach (TChild child in children)
                {
                    // The first child with a matching id wins. Returns null when no child matches.
                    if (child.Id == id) return child;
                }
                return null;
            }
        }

        public bool ContainsChildWithId(int id)
        {
            foreach (TChild child in children.list)
            {
                if (child.Id == id) return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the child with the given name.
        /// </summary>
        /// <param name="name">The child's name.</param>
        /// <returns>The child with the specified name or <c>null</c>, if no such is found.</returns>
        public TChild this[string name]
        {
            get
            {
                if (name == null) throw new ArgumentNullException("name");
                foreach (TChild child in children)
                {
                    // Comparison is ordinal and case-sensitive. A child whose name is null never
                    // matches.
                    if (name.Equals(child.Name)) return child;
                }
                return null;
            }
        }

        public bool ContainsChildWithName(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            foreach (TChild child in children.list)
            {
                if (name.Equals(child.Name)) return true;
            }
            
            return false;
        }

        /// <summary>
        /// Copies all childs in a list into a given array.
        /// </summary>
        /// <returns>An array containing all childs.</returns>
        public TChild[] ToArray()
        {
            return children.list.ToArray();
        }

        /// <summary>
        /// Gets all childs of the specified type.
        /// </summary>
        /// <typeparam name="T">The child type to filter for.</typeparam>
        /// <returns>An enumerator of the filtered children.</returns>
        public IEnumerable<T> GetChildrenByType<T>()
            where T : TChild
        {
            foreach (TChild child in children.list)
            {
                Type t = typeof(T);
                TChild _child = child;
                // The check uses the runtime type, so subclasses of T are included as well.
                if (t.IsAssignableFrom(_child.GetType()))
                    yield return (T)child;
            }
        }

        /// <summary>
        /// Counts the childs of a specific type within the childs directly attached to this parent.
        /// </summary>
        /// <param name="filterType">The type to compare the childs type against.</param>
        /// <returns>The number of children of the specific type.</returns>
        public int CountChildrenByType(Type filterType)
        {
            if (filterType == null)
                throw new ArgumentNullException("filterType");

            int result = 0;
            foreach (TChild child in children.list)
            {
                if (filterType.IsAssignableFrom(child.GetType()))
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Overrides storage behavior for nodes and sub nodes.
        /// </summary>
        /// <param name="pw"><see cref="IPropertyWriter"/> that can be used to store data.</param>
        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            // maxChildId is persisted only in auto mode, so restored ids will not collide with ids
            // handed out earlier.
            if (AutoChildId)
                pw.WriteProperty(MAX_CHILD_ID_PERSISTENCE_NAME, maxChildId);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            // A missing property yields -1, which restarts automatic ids at 0.
            if (AutoChildId)
                maxChildId = pr.ReadPropertyAsInt32(MAX_CHILD_ID_PERSISTENCE_NAME, MAX_CHILD_ID_DEFAULT_VALUE);
        }
    }
}
