/*
 * Gives method-call nodes one reflected method, which the user picks in a shared MethodSelector
 * panel and which is saved and restored as a descriptor string. The MethodInfo property views the
 * base class's MethodBase as a MethodInfo, and ReturnType follows that method's return type. When
 * the control panel is shown, the node configures the selector through InitSelector, loads its
 * current method into it and listens for selections. Hiding the panel stops the listening, so only
 * the node on display takes the user's picks.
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
    /// Dieser Node repräsentiert einen CLR-Methodenaufruf. Die Methode wird über einen
    /// MethodSelector festgelegt und beim Speichern mit abgelegt.
    /// </summary>
    public abstract class NAbstractMethod : NAbstractMethodBase
    {
        /// <summary>
        /// Created once on first use and shared by every node derived from this class, so each Show
        /// must load it again with this node's method and settings.
        /// </summary>
        private static MethodSelector selector = null;

        protected NAbstractMethod() { }

        protected NAbstractMethod(MethodInfo methodInfo)
            : base(methodInfo) { }

        protected override string ReturnOutPortId
        {
            get { return "return"; }
        }

        protected override string ReturnOutName
        {
            get { return "Rückgabewert"; }
        }

        protected override Type ReturnType
        {
            get
            {
                if (MethodInfo == null) { return null; }
                return MethodInfo.ReturnType;
            }
        }

        protected MethodInfo MethodInfo
        {
            // The cast throws InvalidCastException if MethodBase holds a ConstructorInfo rather
            // than a MethodInfo.
            get { return (MethodInfo)base.MethodBase; }
            set { base.MethodBase = value; }
        }

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            if (selector == null)
            {
                selector = new MethodSelector();
                selector.Dock = DockStyle.Fill;
            }

            ctrlPanelExt.Control = selector;
            ctrlPanelExt.Show += ctrlPanelExt_Show;
            ctrlPanelExt.Hide += ctrlPanelExt_Hide;
        }

        private void ctrlPanelExt_Show(object sender, EventArgs e)
        {
            InitSelector(selector);
            selector.Method = MethodInfo;
            selector.MethodSelected += Selector_MethodSelected;
        }

        private void ctrlPanelExt_Hide(object sender, EventArgs e)
        {
            selector.MethodSelected -= Selector_MethodSelected;
        }

        protected virtual void InitSelector(MethodSelector selector) { }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            if (MethodInfo != null)
            {
                // Nothing is written while no method is set, so restoring such a node leaves
                // MethodInfo as it was.
                pw.WriteProperty("method", "\n" + ClrTools.GetDescriptor(MethodInfo));
            }
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            string methodDescriptor = pr.ReadPropertyAsString("method", null);
            if (methodDescriptor != null)
            {
                try
                {
                    // MethodInfo is assigned only after FindMethod returns. On an exception the
                    // previous value stays, and a warning is traced instead of failing the whole
                    // load.
                    MethodInfo = ClrTools.FindMethod(methodDescriptor);

                    if (selector != null)
                    {
                        selector.Method = MethodInfo;
                    }
                }
                catch (Exception ex)
                {
                    TraceWarning(429, "Eine Methode wurde nicht gefunden.", ex);
                }
            }
        }

        private void Selector_MethodSelected(object sender, EventArgs e)
        {
            MethodInfo = ((MethodSelector)sender).Method;
        }
    }
}
