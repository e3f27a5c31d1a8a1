/*
 * Holds a set of extensions keyed by their Id, attached and detached at run time, and adds
 * disposal with a Disposing event. Attaching and detaching call back into the extension
 * afterwards, passing the owner cast to TSelf. Lookups first call the virtual BeforeUseExtension
 * hooks, so a derived class can prepare or attach extensions on demand. Dispose marks the object
 * disposed, lets OnDisposing detach everything and notify listeners, then detaches whatever
 * remains.
 */
using System;
using System.Collections.Generic;

namespace SoltaNor.Model {
    public abstract class ExtensibleObject<TSelf> : BaseObject, IExtensible<TSelf>, IDisposable
        where TSelf : class, IExtensible<TSelf> {
        /// <summary>
        /// Created on the first attach; while it is null, no extension has been attached.
        /// </summary>
        private Dictionary<string, IExtension<TSelf>> extensions;
        private List<EventHandler> disposingHandlers;
        /// <summary>
        /// Volatile, so a flag set by Dispose or by the finalizer is seen on other threads.
        /// </summary>
        private volatile bool isDisposed;

        public virtual void AttachExtension(IExtension<TSelf> extension) {
            if (extension == null) {
                throw new ArgumentNullException("extension");
            }

            if (extensions == null) {
                extensions = new Dictionary<string, IExtension<TSelf>>();
            }

            // Ids must be unique per object: a second extension with an Id already present throws,
            // and the first one stays attached. HasExtension also runs the BeforeUseExtension hook
            // here.
            if (HasExtension(extension.Id)) {
                throw new ArgumentException(
                    string.Format("Eine Erweiterung mit der ID '{0}' wurde an das Objekt bereits angefügt.", extension.Id),
                    "extension");
            }

            extensions.Add(extension.Id, extension);
            // The callback runs after the entry is added, so HasExtension and GetExtension already
            // find the extension inside AfterAttaching.
            extension.AfterAttaching((TSelf)(object)this);
        }

        public void AttachExtension<T>(T extension) where T : IExtension<TSelf> {
            AttachExtension((IExtension<TSelf>)extension);
        }

        public virtual void DetachExtension(IExtension<TSelf> extension) {
            if (extension == null) {
                throw new ArgumentNullException("extension");
            }

            // Matching is by Id alone: an unknown Id is ignored, and a different instance with a
            // registered Id removes the entry under that Id and receives the AfterDetaching call.
            if (extensions == null || !extensions.ContainsKey(extension.Id)) {
                return;
            }

            extensions.Remove(extension.Id);
            extension.AfterDetaching((TSelf)(object)this);
        }

        /// <summary>
        /// These empty hooks are called before each lookup; GetExtension triggers the string hook
        /// twice, once directly and once through HasExtension, so overrides must allow repeated
        /// calls.
        /// </summary>
        protected virtual void BeforeUseExtension(string extId) {}

        protected virtual void BeforeUseExtension(Type extType) {}

        public bool HasExtension(string extId) {
            if (extId == null) {
                throw new ArgumentNullException("extId");
            }

            BeforeUseExtension(extId);
            return (extensions != null && extensions.ContainsKey(extId));
        }

        public IExtension<TSelf> GetExtension(string extId) {
            if (extId == null) {
                throw new ArgumentNullException("extId");
            }

            BeforeUseExtension(extId);

            if (!HasExtension(extId)) {
                throw new ArgumentException(
                    string.Format("Dieses Objekt besitzt keine Erweiterung mit der übergebenen ID '{0}'.", extId),
                    "extId");
            }

            return extensions[extId];
        }

        public IEnumerable<IExtension<TSelf>> GetExtensions(Type extType) {
            // As an iterator, this method checks extType and calls the hook only when enumeration
            // begins. The values are copied to a list first, so extensions may be detached while
            // the caller loops. IsAssignableFrom lets base types and interfaces match as well.
            if (extType == null) {
                throw new ArgumentNullException("extType");
            }

            BeforeUseExtension(extType);
            if (extensions != null) {
                var values = new List<IExtension<TSelf>>(extensions.Values);
                foreach (var value in values) {
                    if (extType.IsAssignableFrom(value.GetType())) {
                        yield return value;
                    }
                }
            }
        }

        public IEnumerable<IExtension<TSelf>> GetAllExtensions() {
            if (extensions == null) {
                // An empty array is returned when nothing was ever attached. Otherwise the live
                // Values collection is returned, so attaching or detaching while enumerating it
                // throws InvalidOperationException.
                return new IExtension<TSelf>[0];
            }

            return extensions.Values;
        }

        public bool IsDisposed {
            get { return isDisposed;	}
            private set { isDisposed = value; }
        }

        public event EventHandler Disposing {
            add {
                if (disposingHandlers == null) {
                    disposingHandlers = new List<EventHandler>();
                } else {
                    if (disposingHandlers.Contains(value)) {
                        return;
                    }
                }

                disposingHandlers.Add(value);
            }
            remove {
                if (disposingHandlers == null) {
                    return;
                }

                if (disposingHandlers.Contains(value)) {
                    disposingHandlers.Remove(value);
                    if (disposingHandlers.Count == 0) {
                        disposingHandlers = null;
                    }
                }
            }
        }

        /// <summary>
        /// Extensions are detached before the Disposing handlers run, so handlers see an object
        /// without extensions. Detaching works from a copy because DetachExtension changes the
        /// dictionary.
        /// </summary>
        protected virtual void OnDisposing() {
            // Alle Extensions entfernen
            if (extensions != null) {
                var values = new List<IExtension<TSelf>>(extensions.Values);
                foreach (var value in values) {
                    DetachExtension(value);
                }
            }

            if (disposingHandlers == null) {
                return;
            }

            EventHandler[] handlers = disposingHandlers.ToArray();
            foreach (EventHandler disposingHandler in handlers) {
                disposingHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Guarded by IsDisposed, which is set first, so a Dispose called again from inside a
        /// handler does nothing.
        /// </summary>
        public void Dispose() {
            if (IsDisposed) {
                return;
            }
            IsDisposed = true;
            // OnDisposing may be overridden, as ChildObject does, and its handlers may attach
            // extensions again; the loop below detaches whatever is still attached afterwards.
            OnDisposing();

            // Alle Extensions entfernen
            if (extensions != null) {
                var values = new List<IExtension<TSelf>>(extensions.Values);
                foreach (var value in values) {
                    DetachExtension(value);
                }
            }
        }

        /// <summary>
        /// The finalizer only marks the object disposed; it raises no events and calls no
        /// extensions, since it runs on the finalizer thread.
        /// </summary>
        ~ExtensibleObject() {
            IsDisposed = true;
        }
    }
}
