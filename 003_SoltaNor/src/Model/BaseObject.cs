/*
 * Base for model objects that carry an id, a name and a description, raise change events and keep
 * a dirty flag. Each identification setter takes the same steps: return on an equal value, ask a
 * virtual IsXValid hook, assign, raise the matching event, then set Dirty, which raises
 * DirtyChanged only when the flag flips. OnStore and OnRestore persist the three values only when
 * a derived class turns on StoreIdentification, and restoring goes through the same setters.
 * Tracing goes to LocalTrace, which defaults to a shared source named "Base".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using SoltaNor.Persistence;

namespace SoltaNor.Model {
    public class BaseObject : IBaseObject, IIdentifiable, IStorable {
        /// <summary>
        /// Static, so every instance whose class keeps the default LocalTrace writes to this one
        /// source.
        /// </summary>
        private static readonly TraceSource traceSource = new TraceSource("Base");

        // Festlegen der Eigenschaft-Bezeichner für die Persistenz
        private const string ID_PERSISTENCE_NAME = "id";
        private const string NAME_PERSISTENCE_NAME = "name";
        private const string DESCRIPTION_PERSISTENCE_NAME = "description";

        #region Identifikation
        /// <summary>
        /// Each event keeps its own handler list, created on the first subscription and set back to
        /// null when the last handler leaves, so objects without listeners carry no lists.
        /// </summary>
        private int id;
        private List<EventHandler> idHandlers;

        private string name;
        private List<EventHandler> nameHandlers;

        private string description;
        private List<EventHandler> descriptionHandlers;

        // Wird mit false initialisiert
        private bool dirty;
        private List<EventHandler> dirtyHandlers;

        /// <summary>
        /// Defaults are applied through the setters, so a derived class's validation hooks and
        /// default properties run here, before its own constructor body; overrides must not rely on
        /// derived fields. Id starts at 0 and Name and Description at null, so the defaults -1,
        /// "Name" and "Beschreibung" do get assigned and mark the object dirty, which the last line
        /// resets to false.
        /// </summary>
        public BaseObject() {
            Id = IdDefaultValue;
            Name = NameDefaultValue;
            Description = DescriptionDefaultValue;
            Dirty = false;
        }

        /// <summary>
        /// Auto-property that is false by default; until a derived class sets it, OnStore writes
        /// nothing and OnRestore reads nothing.
        /// </summary>
        protected bool StoreIdentification { get; set; }

        public int Id {
            get { return id; }

            set {
                // Assigning the current value returns before validation, so it raises no event and
                // leaves Dirty unchanged.
                if (id == value) {
                    return;
                }

                string errorMsg = null;

                // The hook may fill in errorMsg for the exception text; a rejected value throws
                // before the field changes, so the old id stays.
                if (!IsIdValid(value, ref errorMsg)) {
                    throw new ArgumentException(errorMsg);
                }

                id = value;
                // Handlers run before Dirty is set, so during IdChanged the flag still shows its
                // previous state.
                OnIdChanged();
                Dirty = true;
            }
        }

        protected virtual bool IsIdValid(int newId, ref string errorMsg) {
            return true;
        }

        /// <summary>
        /// A delegate already in the list is not added again, so subscribing the same handler twice
        /// stores it once and a single removal detaches it; the other events here follow the same
        /// pattern.
        /// </summary>
        public event EventHandler IdChanged {
            add {
                if (idHandlers == null) {
                    idHandlers = new List<EventHandler>();
                } else {
                    if (idHandlers.Contains(value)) {
                        return;
                    }
                }

                idHandlers.Add(value);
            }
            remove {
                if (idHandlers == null) {
                    return;
                }

                if (idHandlers.Contains(value)) {
                    idHandlers.Remove(value);
                    if (idHandlers.Count == 0) {
                        idHandlers = null;
                    }
                }
            }
        }

        protected virtual void OnIdChanged() {
            if (idHandlers == null) {
                return;
            }

            // Handlers are copied to an array first, so a handler that subscribes or unsubscribes
            // while the event runs does not break the loop; its change takes effect on the next
            // raise.
            EventHandler[] handlers = idHandlers.ToArray();
            foreach (EventHandler idHandler in handlers) {
                idHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Used by the constructor and passed to the reader as the fallback when restoring the id.
        /// </summary>
        protected virtual int IdDefaultValue {
            get { return -1; }
        }

        public string Name {
            get { return name; }

            set {
                // Null is refused before the equality check, and the exception carries no
                // parameter name.
                if (value == null) {
                    throw new ArgumentNullException();
                }

                if (name == value) {
                    return;
                }

                string errorMsg = null;

                if (!IsNameValid(value, ref errorMsg)) {
                    throw new ArgumentException(errorMsg);
                }

                name = value;
                OnNameChanged();
                Dirty = true;
            }
        }

        protected virtual bool IsNameValid(string newName, ref string errorMsg) {
            return true;
        }

        public event EventHandler NameChanged {
            add {
                if (nameHandlers == null) {
                    nameHandlers = new List<EventHandler>();
                } else {
                    if (nameHandlers.Contains(value)) {
                        return;
                    }
                }

                nameHandlers.Add(value);
            }
            remove {
                if (nameHandlers == null) {
                    return;
                }

                if (nameHandlers.Contains(value)) {
                    nameHandlers.Remove(value);
                    if (nameHandlers.Count == 0) {
                        nameHandlers = null;
                    }
                }
            }
        }

        protected virtual void OnNameChanged() {
            if (nameHandlers == null) {
                return;
            }

            EventHandler[] handlers = nameHandlers.ToArray();
            foreach (EventHandler nameHandler in handlers) {
                nameHandler(this, EventArgs.Empty);
            }
        }

        protected virtual string NameDefaultValue {
            get { return "Name"; }
        }

        public string Description {
            get { return description; }

            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }

                if (description == value) {
                    return;
                }

                string errorMsg = null;

                if (!IsDescriptionValid(value, ref errorMsg)) {
                    throw new ArgumentException(errorMsg);
                }
                description = value;
                OnDescriptionChanged();
                Dirty = true;
            }
        }

        protected virtual bool IsDescriptionValid(string newDescription, ref string errorMsg) {
            return true;
        }

        public event EventHandler DescriptionChanged {
            add {
                if (descriptionHandlers == null) {
                    descriptionHandlers = new List<EventHandler>();
                } else {
                    if (descriptionHandlers.Contains(value)) {
                        return;
                    }
                }

                descriptionHandlers.Add(value);
            }
            remove {
                if (descriptionHandlers == null) {
                    return;
                }

                if (descriptionHandlers.Contains(value)) {
                    descriptionHandlers.Remove(value);
                    if (descriptionHandlers.Count == 0) {
                        descriptionHandlers = null;
                    }
                }
            }
        }

        protected virtual void OnDescriptionChanged() {
            if (descriptionHandlers == null) {
                return;
            }

            EventHandler[] handlers = descriptionHandlers.ToArray();
            foreach (EventHandler descriptionChangedHandler in handlers) {
                descriptionChangedHandler(this, EventArgs.Empty);
            }
        }

        protected virtual string DescriptionDefaultValue {
            get { return "Beschreibung"; }
        }

        /// <summary>
        /// The values are written under the fixed keys id, name and description, which OnRestore
        /// reads back.
        /// </summary>
        public virtual void OnStore(IPropertyWriter pw) {
            if (StoreIdentification) {
                pw.WriteProperty(ID_PERSISTENCE_NAME, Id);
                pw.WriteProperty(NAME_PERSISTENCE_NAME, Name);
                pw.WriteProperty(DESCRIPTION_PERSISTENCE_NAME, Description);
            }
        }

        /// <summary>
        /// Values go through the public setters, so each restored value is validated, raises its
        /// change event and sets Dirty when it differs. The matching default is passed to the
        /// reader as the fallback. Callers that want a clean object after loading must clear Dirty
        /// themselves.
        /// </summary>
        public virtual void OnRestore(IPropertyReader pr) {
            if (StoreIdentification) {
                Id = pr.ReadPropertyAsInt32(ID_PERSISTENCE_NAME, IdDefaultValue);
                Name = pr.ReadPropertyAsString(NAME_PERSISTENCE_NAME, NameDefaultValue);
                Description = pr.ReadPropertyAsString(DESCRIPTION_PERSISTENCE_NAME, DescriptionDefaultValue);
            }
        }
        #endregion

        #region Dirty-Flag
        public bool Dirty {
            get { return dirty; }

            // Only a real change raises DirtyChanged: the identification setters set Dirty to true
            // on every change, but listeners hear only the first change after a reset.
            set {
                if (dirty == value) {
                    return;
                }

                dirty = value;
                OnDirtyChanged();
            }
        }

        public event EventHandler DirtyChanged {
            add {
                if (dirtyHandlers == null) {
                    dirtyHandlers = new List<EventHandler>();
                } else {
                    if (dirtyHandlers.Contains(value)) {
                        return;
                    }
                }

                dirtyHandlers.Add(value);
            }
            remove {
                if (dirtyHandlers == null) {
                    return;
                }

                if (dirtyHandlers.Contains(value)) {
                    dirtyHandlers.Remove(value);
                    if (dirtyHandlers.Count == 0) {
                        dirtyHandlers = null;
                    }
                }
            }
        }

        protected virtual void OnDirtyChanged() {
            if (dirtyHandlers == null) {
                return;
            }

            EventHandler[] handlers = dirtyHandlers.ToArray();
            foreach (EventHandler dirtyHandler in handlers) {
                dirtyHandler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Tracing

        public static TraceSource BaseTraceSource {
            get { return traceSource; }
        }

        /// <summary>
        /// Subclasses override this to send all Trace* calls of their instances to their own source
        /// instead of the shared one.
        /// </summary>
        protected virtual TraceSource LocalTrace {
            get { return traceSource; }
        }

        public void TraceError(int msgId, string text) {
            LocalTrace.TraceEvent(TraceEventType.Error, msgId, text);
        }

        public void TraceError(int msgId, string format, params object[] args) {
            LocalTrace.TraceEvent(TraceEventType.Error, msgId, format, args);
        }

        /// <summary>
        /// The text and the exception's ToString output are joined with a newline into one message
        /// string.
        /// </summary>
        public void TraceError(int msgId, string text, Exception e) {
            LocalTrace.TraceEvent(TraceEventType.Error, msgId,
                string.Format("{0}\n{1}", text, e));
        }

        public void TraceWarning(int msgId, string text) {
            LocalTrace.TraceEvent(TraceEventType.Warning, msgId, text);
        }

        public void TraceWarning(int msgId, string format, params object[] args) {
            LocalTrace.TraceEvent(TraceEventType.Warning, msgId, format, args);
        }

        public void TraceWarning(int msgId, string text, Exception e) {
            LocalTrace.TraceEvent(TraceEventType.Warning, msgId,
                string.Format("{0}\n{1}", text, e));
        }

        public void TraceInfo(int msgId, string text) {
            LocalTrace.TraceEvent(TraceEventType.Information, msgId, text);
        }

        public void TraceInfo(int msgId, string format, params object[] args) {
            LocalTrace.TraceEvent(TraceEventType.Information, msgId, format, args);
        }

        public void TraceVerbose(int msgId, string text) {
            LocalTrace.TraceEvent(TraceEventType.Verbose, msgId, text);
        }

        public void TraceVerbose(int msgId, string format, params object[] args) {
            LocalTrace.TraceEvent(TraceEventType.Verbose, msgId, format, args);
        }
        #endregion
    }
}
