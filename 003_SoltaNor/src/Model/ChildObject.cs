/*
 * A model object that belongs to a parent of type TParent and appears in that parent's Children
 * collection. It adds a Parent property with its own change event and a way to make its name
 * unique among its siblings. On disposal it removes itself from the parent's list before the base
 * class detaches extensions and raises Disposing.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Persistence;

namespace SoltaNor.Model {
    public abstract class ChildObject<TParent, TSelf> : ExtensibleObject<TSelf>, IChild<TParent, TSelf>, IBaseObject, IIdentifiable, IStorable
        where TParent : class, IParent<TParent, TSelf> where TSelf : class, IChild<TParent, TSelf>, IExtensible<TSelf> {
        private TParent parent;
        private List<EventHandler> parentHandlers;

        public TParent Parent {
            get { return parent; }

            set {
                if (parent == value) {
                    return;
                }

                // Unlike the identification setters, Dirty is set before ParentChanged is raised,
                // so handlers already see the object as dirty. Setting Parent only assigns the
                // field and touches no Children list.
                parent = value;
                Dirty = true;
                OnParentChanged();
            }
        }

        public event EventHandler ParentChanged {
            add {
                if (parentHandlers == null) {
                    parentHandlers = new List<EventHandler>();
                } else {
                    if (parentHandlers.Contains(value)) {
                        return;
                    }
                }

                parentHandlers.Add(value);
            }
            remove {
                if (parentHandlers == null) {
                    return;
                }

                if (parentHandlers.Contains(value)) {
                    parentHandlers.Remove(value);
                    if (parentHandlers.Count == 0) {
                        parentHandlers = null;
                    }
                }
            }
        }

        protected virtual void OnParentChanged() {
            if (parentHandlers == null) {
                return;
            }

            EventHandler[] handlers = parentHandlers.ToArray();
            foreach (EventHandler parentChangedHandler in handlers) {
                parentChangedHandler(this, EventArgs.Empty);
            }
        }

        public void MakeNameUnique() {
            // The current name is kept only if it differs from the default and
            // IdentificationHelper reports it unique within Parent.Children; a default name always
            // goes to MakeNameUniqueWithId. The cast through object is needed because C# has no
            // direct conversion from this to a type parameter.
            if (!Name.Equals(NameDefaultValue) && IdentificationHelper.IsUnique((TSelf)(object)this, Parent.Children)) {
                return;
            }

            IdentificationHelper.MakeNameUniqueWithId(this);
        }

        protected override void OnDisposing() {
            // Aus der parent-eigenen Liste entfernen
            if (Parent != null) {
                // This runs before base.OnDisposing, so the object is already out of the parent's
                // list when extensions are detached and Disposing handlers fire; Parent itself
                // keeps its value.
                Parent.Children.Remove((TSelf)(object)this);
            }
            base.OnDisposing();
        }
    }
}
