using SoltaNor.Persistence;
using System;
using System.Collections.Generic;

namespace SoltaNor.Model
{
    /// <summary>
    /// Represents an object that has a parent and can have children.
    /// </summary>
    /// <typeparam name="TParent">The concrete type of the parent.</typeparam>
    /// <typeparam name="TSelf">The type of the object that inherits this class.</typeparam>
    /// <typeparam name="TChild">The concrete type of the childs.</typeparam>
    public abstract class HierarchyObject<TParent, TSelf, TChild> : ParentObject<TSelf, TChild>, IChild<TParent, TSelf>
        where TParent : class, IParent<TParent, TSelf>
        where TSelf : class, IChild<TParent, TSelf>, IParent<TSelf, TChild>, IExtensible<TSelf>
        where TChild : class, IChild<TSelf, TChild>
    {
        #region own parent stuff
        /// <summary>
        /// Gets or sets the parent of the node.
        /// </summary>
        public TParent Parent
        {
            get { return parent; }
            set
            {
                // Reference equality guard: assigning the same parent raises no event and does not
                // mark the object dirty.
                if (parent == value) return;

                parent = value;
                // Any re-parenting, including detaching to null, marks the object as unsaved.
                Dirty = true;

                OnParentChanged();
            }
        }

        #region event stuff
        private TParent parent;
        private List<EventHandler> parentHandlers;
        /// <summary>
        /// If parent of this node was changed.
        /// </summary>
        public event EventHandler ParentChanged
        {
            add
            {
                if (parentHandlers == null) parentHandlers = new List<EventHandler>();
                else if (parentHandlers.Contains(value)) return;
                parentHandlers.Add(value);
            }
            remove
            {
                if (parentHandlers == null || !parentHandlers.Contains(value)) return;
                parentHandlers.Remove(value);
                if (parentHandlers.Count == 0) parentHandlers = null;
            }
        }

        /// <summary>
        /// Raises the parentChanged event.
        /// </summary>
        protected virtual void OnParentChanged()
        {
            if (parentHandlers == null) return;
            foreach (var handler in parentHandlers.ToArray())
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion event stuff
        #endregion own parent stuff

        /// <summary>
        /// A name is kept only if it differs from the default and no sibling shares its name or its
        /// id. Otherwise the id is appended as a suffix. Parent must not be null here.
        /// </summary>
        public void MakeNameUnique()
        {
            #region KAPSELN
            // Ist der Name nicht auf Standard und im Scope eindeutig, bleibt er.
            if (!Name.Equals(NameDefaultValue)
                && IdentificationHelper.IsUnique((TSelf)(object)this, this.Parent.Children))
            {
                return;
            }

            // Andernfalls den int-Trick anwenden um einen Namen zu finden.
            IdentificationHelper.MakeNameUniqueWithId(this);
            #endregion KAPSELN
        }

        /// <summary>
        /// The object detaches from its parent first, which fires the parent's removal handling
        /// before the object's own children are disposed.
        /// </summary>
        protected override void OnDisposing()
        {
            // Own self-disposal.
            if (Parent != null)
                Parent.Children.Remove((TSelf)(object)this);
            
            base.OnDisposing();
        }
    }

    /// <summary>
    /// This class encapsulates common implementations of functions
    /// identifiable parent objects require.
    /// </summary>
    /// <remarks>It is provided to be able to test the identification algorithm against a fake.</remarks>
    static class IdentificationHelper
    {
        public static bool IsUnique<T>(T item, ICollection<T> collection) where T : class, IIdentifiable
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            foreach (var other in collection)
            {
                // The comparison is by reference, so the item is not counted as a clash with
                // itself. Any sibling sharing either the name or the id makes the item not unique.
                if (other != item)
                    if ((other.Name == item.Name) || (other.Id == item.Id))
                        return false;
            }

            return true;
        }

        public static bool IsUniqueName<T>(string name, ICollection<T> collection) where T : IIdentifiable
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            foreach (T item in collection)
            {
                if (item.Name == name)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A name ending in "_" followed by a number is allowed only when that number equals the
        /// given id. For example, "Add_0007" is allowed for id 7 but not for id 8. The number is
        /// compared as an integer, so leading zeros do not matter.
        /// </summary>
        public static bool IsNameAllowed(string name, int id)
        {
            int lindex = name.LastIndexOf('_');

            if (lindex >= 0)
            {
                string endName = name.Substring(lindex + 1);
                int endNumber;
                if (Int32.TryParse(endName, out endNumber))
                {
                    // Only reject the name if it is not allowed
                    // because of the id
                    if (endNumber != id)
                        return false;
                }
            }
            return true;
        }

        public static void MakeNameUniqueWithId(IIdentifiable item)
        {
            // del. templ. 0003 auf bereits anghängtes prüfen:
            // _NNNN am namen, prüfen ob NNNN eine zahl ist. >=0 -> neue id anhängen
            // anderfalls -> anhängen
            string name = item.Name;
            // A trailing numeric "_NNNN" suffix is replaced rather than stacked. For example,
            // "Node_0003" with id 12 becomes "Node_0012", and "Node" becomes "Node_0012".
            int lindex = name.LastIndexOf('_');
            if (lindex >= 0)
            {
                string endName = name.Substring(lindex + 1);
                int endNumber;
                if (Int32.TryParse(endName, out endNumber))
                {
                    // The format "0000" pads the id to at least four digits. Larger ids are not
                    // truncated.
                    item.Name = name.Substring(0, lindex) + "_" + item.Id.ToString("0000");
                    return;
                }
            }
            item.Name = name + "_" + item.Id.ToString("0000");
        }
    }
}
