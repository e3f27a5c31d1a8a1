/*
 * Holds a file chosen through a cockpit control, together with four settings: browse type, filter,
 * default extension and title. Each setting pairs a static CockpitProperty descriptor with a
 * CockpitPropertyInstance field created per extension. GetProperties yields the base properties
 * followed by these four. The file itself is persisted as its full path under "value" and rebuilt
 * as a FileInfo on restore.
 */
using System.Collections.Generic;
using SoltaNor.Ext.Cockpit;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Persistence;
using System.IO;

namespace SoltaNor.Lib.Cockpit
{
    public class FileCockpitExtension : TypedCockpitExtension<FileInfo>
    {
        private FileControl cockpitControl;

        public override BaseCockpitControl CockpitControl
        {
            get
            {
                if (cockpitControl == null)
                {
                    cockpitControl = new FileControl();
                    cockpitControl.Extension = this;
                    UpdateSyncContext(new ControlSyncContext(cockpitControl));
                }

                return cockpitControl;
            }
        }

        /// <summary>
        /// The descriptors are static, so every extension shares the same name, default value, read
        /// and write delegates, and number for each setting.
        /// </summary>
        private static readonly CockpitProperty<FileBrowseType> browseTypeProperty = new CockpitProperty<FileBrowseType>("browseType", FileBrowseType.Open, CockpitPersistence.ReadEnum, CockpitPersistence.WriteEnum, 10);
        /// <summary>
        /// The default filter is a single description|pattern pair, and the default extension below
        /// is empty.
        /// </summary>
        private static readonly CockpitProperty<string> filterProperty = new CockpitProperty<string>("filter", "Alle Dateien (*.*)|*.*", CockpitPersistence.ReadString, CockpitPersistence.WriteString, 11);
        private static readonly CockpitProperty<string> defaultExtProperty = new CockpitProperty<string>("defaultExt", "", CockpitPersistence.ReadString, CockpitPersistence.WriteString, 12);
        private static readonly CockpitProperty<string> titleProperty = new CockpitProperty<string>("title", "Datei auswählen...", CockpitPersistence.ReadString, CockpitPersistence.WriteString, 13);

        /// <summary>
        /// Each field is created per extension from its shared descriptor and is exposed to callers
        /// through GetProperties.
        /// </summary>
        public readonly CockpitPropertyInstance<FileBrowseType> BrowseType = new CockpitPropertyInstance<FileBrowseType>(browseTypeProperty);
        public readonly CockpitPropertyInstance<string> Filter = new CockpitPropertyInstance<string>(filterProperty);
        public readonly CockpitPropertyInstance<string> DefaultExt = new CockpitPropertyInstance<string>(defaultExtProperty);
        public readonly CockpitPropertyInstance<string> Title = new CockpitPropertyInstance<string>(titleProperty);

        /// <summary>
        /// Wraps base.GetProperties in an ordinary getter, which the iterator below enumerates.
        /// </summary>
        private IEnumerable<ICockpitPropertyInstance> BaseProperties
        {
            get
            {
                return base.GetProperties();
            }
        }

        /// <summary>
        /// Runs lazily, so nothing executes until enumeration starts. It yields the base properties
        /// first, then BrowseType, Filter, DefaultExt and Title, in that order.
        /// </summary>
        public override IEnumerable<ICockpitPropertyInstance> GetProperties()
        {
            foreach (ICockpitPropertyInstance prop in BaseProperties)
                yield return prop;

            yield return BrowseType;
            yield return Filter;
            yield return DefaultExt;
            yield return Title;
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            // A null Value writes nothing, so a later restore finds no entry and keeps whatever
            // Value already holds.
            if (Value != null)
                pw.WriteProperty("value", Value.FullName);
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            if (pr.ContainsProperty("value"))
            {
                string path = pr.ReadPropertyAsString("value", null);

                if (path != null)
                {
                    // FileInfo only wraps the path; the file's existence is not checked here.
                    UpdateValue(new FileInfo(path));
                }
            }
        }
    }
}
