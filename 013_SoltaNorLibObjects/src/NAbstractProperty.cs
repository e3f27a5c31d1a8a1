/*
 * Supplies property-wrapping nodes with one reflected PropertyInfo, which can come from the
 * constructor, from the shared PropertySelector panel or from a stored descriptor string. The
 * constructor and selector paths validate it with the derived class's CheckPropertyInfo. Each
 * successful path then calls InitPorts so the ports follow the new property. Showing the control
 * panel lets the derived class configure the selector and subscribes to its selections, and hiding
 * it unsubscribes. The two text lines shown for the node are built from the property's reflected
 * type and name.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using System.Reflection;
using SoltaNor.Persistence;
using SoltaNor.Ext.Visual;
using System.Windows.Forms;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Dies ist die Basiklasse für alle Knoten, die eine Wrapper-Funktionalität für
    /// statische und dynamische Eigenschaften eines CLR-Objekts beinhalten
    ///
    /// Abgeleitete Klassen müssen zu ihrer Verfüngung stellen, daß
    /// - der Knoten alle unpassende Eigenschaften-Informationen zurückweist.
    /// - der Knoten den PropertySelector im InitSelector anpasst.
    /// </summary>
    public abstract class NAbstractProperty : NWrapperBase
    {
        /// <summary>
        /// Passed as the index argument list when reading or writing non-indexed properties. It is
        /// static and read-only, so one instance serves all nodes.
        /// </summary>
        protected static readonly object[] EMPTY_OBJECT_ARRAY = new object[] { };
        /// <summary>
        /// Shared by all nodes derived from this class, so getter and setter nodes reuse one panel,
        /// and InitSelector must reset its settings on every Show.
        /// </summary>
        private static PropertySelector selector = null;
        
        protected PropertyInfo propertyInfo;        


        protected NAbstractProperty() {}
                        
        protected NAbstractProperty(PropertyInfo propertyInfo)
        {
            // Validation runs before the field is set, so an unsuitable property makes the
            // constructor throw instead of creating a node with it.
            CheckPropertyInfo(propertyInfo);
            this.propertyInfo = propertyInfo;
            InitPorts();
        }
        
        

        protected abstract void CheckPropertyInfo(PropertyInfo pI);

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            if (selector == null)
            {
                selector = new PropertySelector();
                selector.Dock = DockStyle.Fill;
            }
            
            ctrlPanelExt.Control = selector;
            ctrlPanelExt.Show += ctrlPanelExt_Show;
            ctrlPanelExt.Hide += ctrlPanelExt_Hide;
        }

        private void ctrlPanelExt_Show(object sender, EventArgs e)
        {
            InitSelector(selector);
            selector.Property = propertyInfo;
            selector.PropertySelected += Selector_PropertySelected;
        }

        private void ctrlPanelExt_Hide(object sender, EventArgs e)
        {
            selector.PropertySelected -= Selector_PropertySelected;
        }

        private void Selector_PropertySelected(object sender, EventArgs e)
        {
            // A null pick clears the property. A pick that fails CheckPropertyInfo is traced as a
            // warning and also cleared, so the node never keeps a property its subclass rejects.
            PropertyInfo yProp = ((PropertySelector)sender).Property;
            if (yProp != null)
            {
                try
                {
                    CheckPropertyInfo(yProp);
                }
                catch (Exception ex)
                {
                    TraceWarning(430, "Ungültiges Property ausgewählt.", ex);
                    yProp = null;
                }
            }

            propertyInfo = yProp;
            UpdatePortPositions();
            InitPorts();
        }

        protected abstract void InitSelector(PropertySelector selector);

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            if (propertyInfo != null)
            {
                pw.WriteProperty("property", "\n" + ClrTools.GetDescriptor(propertyInfo));
            }
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            string propertyDescriptor = pr.ReadPropertyAsString("property", null);
            if (propertyDescriptor != null)
            {
                try
                {
                    propertyInfo = ClrTools.FindProperty(propertyDescriptor);
                    InitPorts();

                    if (selector != null)
                    {
                        selector.Property = propertyInfo;
                    }
                }
                catch (Exception ex)
                {
                    TraceWarning(431, "Ein Property wurde nicht gefunden.", ex);
                }
            }
        }

        protected override string GetTextLine1()
        {
            if (propertyInfo == null) { return ""; }
            return propertyInfo.ReflectedType.Namespace;
        }

        protected override string GetTextLine2()
        {
            if (propertyInfo == null) { return ""; }
            return propertyInfo.ReflectedType.Name + "::" + propertyInfo.Name;
        }

        protected override System.Drawing.Image GetInteractionSymbol1()
        {
            return imgList.Images["Properties"];
        }
    }
}
