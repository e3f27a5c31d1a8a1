using System;
using System.Reflection;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using System.Drawing;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Eine Abstrakte Klasse für einen Knoten, der ein .NET-Field bearbeitet.
    /// </summary>
    /// <remarks>
    /// Ableitende Klassen müssen die Methoden <see cref="CheckFieldInfo"/> und 
    /// <see cref="InitPorts"/> überschreiben.
    /// </remarks>
    public abstract class NAbstractField : NWrapperBase
    {
        /// <summary>
        /// Erstellt einen neuen Knoten ohne Field.
        /// </summary>
        protected NAbstractField()
            : base()
        {
        }

        /// <summary>
        /// Überprüft ob das Field den Anforderungen des Knoten entspricht.
        /// </summary>
        /// <param name="fI">Das zu überprüfende Field.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Wenn <paramref name="fI"/> null ist.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Wenn <paramref name="fI"/> nicht den Anforderungen des Knoten entspricht.
        /// </exception>
        protected abstract void CheckFieldInfo(FieldInfo fI);

        /// <summary>
        /// Erstellt einen neuen Knoten, der ein .NET-Field bearbeitet.
        /// </summary>
        /// <param name="fieldInfo">Das .NET-Field das wiedergegeben werden soll.</param>
        protected NAbstractField(FieldInfo fieldInfo)
            : base()
        {
            // The check runs before the field is stored, so an invalid field throws out of the
            // constructor and never reaches fieldInfo or InitPorts.
            CheckFieldInfo(fieldInfo);
            this.fieldInfo = fieldInfo;
            InitPorts();
        }

        #region Control Panel

        /// <summary>
        /// Initialisiert das Control Panel.
        /// </summary>
        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            // The selector is static, so one FieldSelector control is shared by every field node
            // and only created on the first panel.
            if (selector == null)
            {
                selector = new FieldSelector();
                selector.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            ctrlPanelExt.Control = selector;
            // Show and Hide attach and detach this node's handler on the shared selector, so only
            // the node whose panel is open reacts to a selection.
            ctrlPanelExt.Show += new EventHandler(ctrlPanelExt_Show);
            ctrlPanelExt.Hide += new EventHandler(ctrlPanelExt_Hide);
        }

        /// <summary>
        /// Abonniert notwendige Ereignisse, wenn das Control Panel angezeigt wird.
        /// </summary>
        private void ctrlPanelExt_Show(object sender, EventArgs e)
        {
            // InitSelector runs on every show because the shared selector may have been configured
            // by a node of another kind last.
            InitSelector(selector);
            selector.Field = fieldInfo;
            selector.FieldSelected += new EventHandler(Selector_FieldSelected);
        }

        /// <summary>
        /// Initialisiert den Selector für dieses Control Panel.
        /// </summary>
        /// <remarks>
        /// Entscheidet ob der zur Auswahl stehende Field-Type statisch/dynamisch und 
        /// beschreibbar/nur schreibbar sein soll.
        /// </remarks>
        protected abstract void InitSelector(FieldSelector selector);

        /// <summary>
        /// Entfernt Hooks wenn das Control Panel geschlossen wird.
        /// </summary>
        private void ctrlPanelExt_Hide(object sender, EventArgs e)
        {
            // A new delegate over the same target and method compares equal, so this removes the
            // handler added in ctrlPanelExt_Show.
            selector.FieldSelected -= new EventHandler(Selector_FieldSelected);
        }

        /// <summary>
        /// Selector Selection Changed Event Handler
        /// </summary>
        private void Selector_FieldSelected(object sender, EventArgs e)
        {
            FieldInfo fi = (sender as FieldSelector).Field;

            // An invalid selection does not keep the old field: it clears fieldInfo to null, so
            // the node ends up with no field and untyped ports.
            try
            {
                CheckFieldInfo(fi);
            }
            catch (Exception ex)
            {
                TraceWarning(427, "Ungültiges Field ausgewählt.", ex);
                fi = null;
            }
            this.fieldInfo = fi;
            InitPorts();
        }

        #endregion

        /// <summary>
        /// Standard-Leerarray für einen leeren Methodenaufruf
        /// </summary>
        protected static readonly object[] EMPTY_OBJECT_ARRAY = new object[0];

        #region Implementierung von NWrapperBase

        /// <summary>
        /// Zeigt einen Selector für das .NET-Konstrukt an.
        /// </summary>
        private static FieldSelector selector;

        /// <summary>
        /// Das .NET-Field das von diesem Knoten repräsentiert wird.
        /// </summary>
        protected FieldInfo fieldInfo;

        /// <summary>
        /// Schreibt das Field in den Persistenzspeicher.
        /// </summary>
        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);
            if (fieldInfo != null)
                pw.WriteProperty("field", "\n" + ClrTools.GetDescriptor(fieldInfo));
        }

        /// <summary>
        /// Ließt das Field aus dem Persistenzspeicher.
        /// </summary>
        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);
            string desc = pr.ReadPropertyAsString("field", null);
            // A missing "field" property leaves the node without a field and its ports untouched.
            if (desc != null)
            {
                try
                {
                    // FindField is not run through CheckFieldInfo, so a restored field is taken as
                    // it is.
                    fieldInfo = ClrTools.FindField(desc);
                    InitPorts();
                    // Keeps the shared selector in step if it already exists, even when another
                    // node's panel is showing.
                    if (selector != null)
                        selector.Field = fieldInfo;
                }
                catch (Exception ex)
                {
                    TraceWarning(428, "Ein Field wurde nicht gefunden.", ex);
                }
            }
        }

        protected override string GetTextLine1()
        {
            // Both text lines are empty while no field is set.
            return fieldInfo == null ? "" : fieldInfo.ReflectedType.Namespace;
        }

        protected override string GetTextLine2()
        {
            return fieldInfo == null ? "" : fieldInfo.ReflectedType.Name + "::" + fieldInfo.Name;
        }

        protected override Image GetInteractionSymbol1()
        {
            return imgList.Images["Field"];
        }
        #endregion
    }
}
