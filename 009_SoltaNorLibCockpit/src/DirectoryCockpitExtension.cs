/*
 * Holds a directory chosen through a cockpit control and persists it as its full path string. The
 * control is created on first CockpitControl access and wrapped in a sync context. A null value
 * writes no "value" entry. On restore, a non-null stored path is rebuilt into a DirectoryInfo.
 */
using SoltaNor.Ext.Cockpit;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Persistence;
using System.IO;

namespace SoltaNor.Lib.Cockpit
{
    public class DirectoryCockpitExtension : TypedCockpitExtension<DirectoryInfo>
    {
        private DirectoryControl cockpitControl;

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                if (cockpitControl == null)
                {
                    cockpitControl = new DirectoryControl();
                    cockpitControl.Extension = this;
                    // The control's Extension is set before the sync context wraps it.
                    UpdateSyncContext(new ControlSyncContext(cockpitControl));
                }

                return cockpitControl;
            }
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            if (Value != null)
                pw.WriteProperty("value", Value.FullName);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            if (pr.ContainsProperty("value"))
            {
                // With null as the fallback, a null result skips the update and the current Value
                // stays as it is.
                string path = pr.ReadPropertyAsString("value", null);

                if (path != null)
                {
                    // DirectoryInfo only wraps the path; existence is not checked here.
                    UpdateValue(new DirectoryInfo(path));
                }
            }
        }
    }
}
