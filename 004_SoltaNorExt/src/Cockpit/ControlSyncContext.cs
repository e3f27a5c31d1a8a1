using System;
using System.Windows.Forms;

namespace SoltaNor.Ext.Cockpit {
    /// <summary>
    /// Decides on which thread the change notifications of cockpit properties are raised.
    /// </summary>
    public interface IPropertySyncContext {
        void Invoke(EventHandler handler, object sender, EventArgs e);
    }

    /// <summary>
    /// Raises property change notifications on the UI thread of a control, so that its handlers may
    /// touch the control. While the control has no handle they run on the calling thread.
    /// </summary>
    public class ControlSyncContext : IPropertySyncContext {
        private readonly Control control;

        public ControlSyncContext(Control control) {
            this.control = control;
        }

        public void Invoke(EventHandler handler, object sender, EventArgs e) {
            if (this.control.InvokeRequired)
                this.control.Invoke(handler, sender, e);
            else
                handler(sender, e);
        }
    }
}
