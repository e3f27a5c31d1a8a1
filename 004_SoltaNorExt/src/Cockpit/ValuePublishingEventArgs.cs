using System;

namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// Carries the value a cockpit extension publishes.
    /// </summary>
    public class ValuePublishingEventArgs : EventArgs {
        public ValuePublishingEventArgs(object value) {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
