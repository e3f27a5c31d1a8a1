using System;
using System.Collections.Generic;
using System.Linq;

namespace SoltaNor.Core
{
    /// <summary>
    /// Simple implementation of <see cref="IInPortDataTypeProvider"/>.
    /// The class provides the necessary event handling code.
    /// </summary>
    public abstract class InPortDataTypeProviderBase : IInPortDataTypeProvider
    {
        private readonly List<InPort> registeredPorts = new List<InPort>();

        /// <summary>
        /// Constructs a new instance of <see cref="InPortDataTypeProviderBase"/>.
        /// </summary>
        protected InPortDataTypeProviderBase() { }

        /// <summary>
        /// Called when the set of the supported data types is about to change and
        /// the <see cref="InPort"/> needs to know.
        /// </summary>
        public event EventHandler SupportedDataTypesChanged;

        /// <summary>
        /// Stores a registered <see cref="InPort"/> and calls
        /// the <see cref="OnInPortRegistered"/> method if necessary.
        /// </summary>
        /// <param name="iP">The <see cref="InPort"/> to register.</param>
        public void RegisterInPort(InPort iP)
        {
            // Registering a port twice is a no-op, so OnInPortRegistered fires once per port.
            if (!this.registeredPorts.Contains(iP))
            {
                this.registeredPorts.Add(iP);
                this.OnInPortRegistered(iP);
            }
        }

        /// <summary>
        /// Called when the provider registered an <see cref="InPort"/>.
        /// </summary>
        /// <param name="iP">The <see cref="InPort"/> that was registered.</param>
        protected virtual void OnInPortRegistered(InPort iP) { }

        /// <summary>
        /// Removes a registered <see cref="InPort"/> and calls
        /// the <see cref="OnInPortUnregistered"/> method if necessary.
        /// </summary>
        /// <param name="iP">The <see cref="InPort"/> to unregister.</param>
        public void UnregisterInPort(InPort iP)
        {
            if (this.registeredPorts.Contains(iP))
            {
                // OnInPortUnregistered fires only for a port that was actually registered.
                this.registeredPorts.Remove(iP);
                this.OnInPortUnregistered(iP);
            }
        }

        /// <summary>
        /// Called when the provider unregistered an <see cref="InPort"/>.
        /// </summary>
        /// <param name="iP">The <see cref="InPort"/> that was unregistered.</param>
        protected virtual void OnInPortUnregistered(InPort iP) { }

        /// <summary>
        /// Gets the supported data types of the provider.
        /// </summary>
        public abstract Type[] SupportedDataTypes { get; }

        /// <summary>
        /// Called when the set of the supported data types is about to change and
        /// the <see cref="InPort"/> needs to know.
        /// </summary>
        protected void OnSupportedDataTypesChanged()
        {
            // Raised with the provider as sender. Nothing is raised when there are no subscribers.
            if (this.SupportedDataTypesChanged != null)
                this.SupportedDataTypesChanged(this, EventArgs.Empty);
        }
    }
}
