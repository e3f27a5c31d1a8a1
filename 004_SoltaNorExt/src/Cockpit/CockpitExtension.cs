/*
 * Holds a cockpit's configurable properties, starting with a name and an auto-publish flag, each a
 * per-instance wrapper around a static descriptor shared by all instances. Attaching the extension
 * to a CockpitNode creates an in-port for each property, and detaching disposes them. A value
 * change raises ValueChanged and, when AutoPublish is true, also ValuePublishing carrying the
 * boxed current value. Sync-context updates, port handling, storing and restoring all walk the
 * same GetProperties sequence, so subclasses add their own properties by overriding it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SoltaNor.Core;
using SoltaNor.Ext.Properties;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Cockpit {
    public abstract class CockpitExtension : IExtension<INode>, IStorable, INotifyPropertyChanged {
        // Static

        public const String EXT_ID = "DNExtension:CockpitControl";

        /// <summary>
        /// Shared descriptor holding the default value, the read/write delegates and sort index 0,
        /// which places this property's port first; autoPublish uses index 1.
        /// </summary>
        private static readonly CockpitProperty<string> nameProperty = new CockpitProperty<string>(
			"name",
			Resources.CockpitExtension_DefaultName,
			CockpitPersistence.ReadString,
			CockpitPersistence.WriteString,
			0);
        private static readonly CockpitProperty<bool> autoPublishProperty = new CockpitProperty<bool>(
			"autoPublish",
			true,
			CockpitPersistence.ReadBoolean,
			CockpitPersistence.WriteBoolean,
			1);

        // Instance

        private CockpitNode node;

        public readonly CockpitPropertyInstance<String> Name;
        public readonly CockpitPropertyInstance<Boolean> AutoPublish;

        protected CockpitExtension() {
            this.Name = new CockpitPropertyInstance<string>(nameProperty);
            this.AutoPublish = new CockpitPropertyInstance<bool>(autoPublishProperty);
        }

        public CockpitNode Node {
            get { return this.node; }
        }

        /// <summary>
        /// Boxed current value that subclasses supply; it is handed to ValuePublishing subscribers
        /// through ValuePublishingEventArgs.
        /// </summary>
        protected abstract object ValueAsObject { get; }

        // --- Control visibility across node property window ---

        public abstract BaseCockpitControl CockpitControl { get; }

        // --- Value ---

        /// <summary>
        /// Is called whenever any value property changes.
        /// </summary>
        protected void OnValueChanged() {
            if(this.ValueChanged != null)
                this.ValueChanged(this, EventArgs.Empty);
            // AutoPublish defaults to true, so every value change also publishes; once it is
            // false, publishing happens only through PublishValue.
            if (this.AutoPublish.Value)
                this.OnValuePublishing();
        }

        public event EventHandler ValueChanged;

        // --- Publishing ---

        internal void PublishValue() {
            // Lets code in the same assembly publish on demand, whatever AutoPublish is set to.
            this.OnValuePublishing();
        }

        protected void OnValuePublishing() {
            if (this.ValuePublishing != null)
                this.ValuePublishing(this, new ValuePublishingEventArgs(this.ValueAsObject));
        }

        public event EventHandler<ValuePublishingEventArgs> ValuePublishing;

        /// <summary>
        /// Inform all properties that sync-settings changed
        /// </summary>
        /// <param name="syncContext">The new synchronization context.</param>
        protected void UpdateSyncContext(IPropertySyncContext syncContext) {
            // set sync context for all properties
            foreach (ICockpitPropertyInstance p in this.GetProperties()) {
                // Reaches subclass properties too, because GetProperties is virtual.
                p.SyncContext = syncContext;
            }
        }

		/// <summary>
		/// Gets an enumeration containing all available properties.
		/// </summary>
        public virtual IEnumerable<ICockpitPropertyInstance> GetProperties() {
            // An override that drops these two yields leaves name and autoPublish without ports,
            // storage, restore or sync context.
            yield return this.Name;
            yield return this.AutoPublish;
        }

        /// <summary>
        /// Create an InPort for each Property of this extension.
        /// </summary>
        private void CreateInPorts(CockpitNode cockpitNode) {
            foreach (ICockpitPropertyInstance p in this.GetProperties()) {
                p.CreateInPort(cockpitNode);
            }
        }

        private void DisposeInPorts() {
            foreach (ICockpitPropertyInstance p in this.GetProperties()) {
                p.DisposeInPort();
            }
        }

        // --- IExtension<INode> part ---

        public string Id {
            get { return CockpitExtension.EXT_ID; }
        }

        public void AfterAttaching(INode o) {
            // If the owner is not a CockpitNode, node stays null, no in-ports are created and Node
            // returns null.
            this.node = o as CockpitNode;
            if (this.node != null)
                this.CreateInPorts(this.node);
        }

        public void AfterDetaching(INode o) {
            // Ports exist only if attach found a CockpitNode, so disposal is skipped otherwise.
            if (this.node != null)
                this.DisposeInPorts();
            this.node = null;
        }

        public void AfterRestoring() { }

        // --- IStorable part ---

        public bool IsUsingStorage {
            get { return true; }
        }

        /// <summary>
        /// Stores parameters.
        /// </summary>
        /// <param name="pw">The writer to store onto.</param>
        public virtual void OnStore(IPropertyWriter pw) {
            // Each property writes itself to the same writer in GetProperties order; OnRestore
            // walks the same sequence, so overrides must yield properties identically for both.
            foreach (ICockpitPropertyInstance p in this.GetProperties()) {
                p.OnStore(pw);
            }
        }

        /// <summary>
        /// Restores parameters.
        /// </summary>
        /// <param name="pr">The reader to read from.</param>
        public virtual void OnRestore(IPropertyReader pr) {
            foreach (ICockpitPropertyInstance p in this.GetProperties()) {
                p.OnRestore(pr);
            }
        }

        // --- also very useful ... ---
        protected virtual void OnPropertyChanged(String propName) {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
