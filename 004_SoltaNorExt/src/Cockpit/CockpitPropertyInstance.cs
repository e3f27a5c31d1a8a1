using System;
using SoltaNor.Core;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// A cockpit property as one extension holds it: its value, mirrored onto an input port of the
    /// node the extension is attached to.
    /// </summary>
    public interface ICockpitPropertyInstance {
        IPropertySyncContext SyncContext { get; set; }

        ICockpitPropertyContext PropertyContext { get; }

        object ValueAsObject { get; }

        InPort PropertyInPort { get; }

        bool IsInPortConnected { get; }

        event EventHandler ValueChanged;

        event EventHandler IsInPortConnectedChanged;

        void CreateInPort(CockpitNode node);

        void DisposeInPort();

        /// <summary>
        /// Takes the value of a new valid token on the input port.
        /// </summary>
        void UpdateFromInPort();

        void OnStore(IPropertyWriter pw);

        void OnRestore(IPropertyReader pr);
    }

    public class CockpitPropertyInstance<T> : ICockpitPropertyInstance {
        private readonly CockpitProperty<T> property;
        private T value;
        private InPort inPort;

        public CockpitPropertyInstance(CockpitProperty<T> property) {
            this.property = property;
            this.value = property.DefaultValue;
        }

        public IPropertySyncContext SyncContext { get; set; }

        public ICockpitPropertyContext PropertyContext {
            get { return this.property; }
        }

        /// <summary>
        /// Setting an equal value raises nothing.
        /// </summary>
        public T Value {
            get { return this.value; }
            set {
                if (Object.Equals(this.value, value))
                    return;
                this.value = value;
                this.Raise(this.ValueChanged);
            }
        }

        public object ValueAsObject {
            get { return this.value; }
        }

        public InPort PropertyInPort {
            get { return this.inPort; }
        }

        public bool IsInPortConnected {
            get { return this.inPort != null && this.inPort.IsConnected(); }
        }

        public event EventHandler ValueChanged;

        public event EventHandler IsInPortConnectedChanged;

        private void Raise(EventHandler handler) {
            if (handler == null)
                return;
            if (this.SyncContext != null)
                this.SyncContext.Invoke(handler, this, EventArgs.Empty);
            else
                handler(this, EventArgs.Empty);
        }

        private void InPort_ConnectionChange(Port port, int count) {
            this.Raise(this.IsInPortConnectedChanged);
        }

        public void CreateInPort(CockpitNode node) {
            this.inPort = new InPort(node, this.property.Name, typeof(T));
            // Without a token the property keeps its own value, so the node works all the same.
            this.inPort.IsMandatory = false;
            this.inPort.ConnectionChange += this.InPort_ConnectionChange;
        }

        public void DisposeInPort() {
            if (this.inPort == null)
                return;
            this.inPort.ConnectionChange -= this.InPort_ConnectionChange;
            this.inPort.Disconnect();
            if (this.inPort.Parent != null)
                this.inPort.Parent.Children.Remove(this.inPort);
            this.inPort = null;
        }

        public void UpdateFromInPort() {
            if (this.inPort != null && this.inPort.IsCurrentTokenNew && this.inPort.CurrentToken.State == TokenState.Valid)
                this.Value = this.inPort.CurrentToken.GetValue<T>(this.value);
        }

        public void OnStore(IPropertyWriter pw) {
            this.property.WriteMethod(pw, this.property.Name, this.value);
        }

        public void OnRestore(IPropertyReader pr) {
            this.Value = this.property.ReadMethod(pr, this.property.Name, this.value);
        }
    }
}
