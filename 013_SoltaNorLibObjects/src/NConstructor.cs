/*
 * Models a node that creates .NET objects by calling one reflected constructor, chosen in its own
 * shared ConstructorSelector or restored from a saved descriptor. The ConstructorInfo property
 * views the base class's MethodBase as a ConstructorInfo, and the result port, "instance", is
 * typed with the constructor's reflected type. Unlike the method and property nodes, showing the
 * panel does not reconfigure the selector. It only loads the current constructor and subscribes to
 * selections until the panel is hidden. The StaticNodeInfo attribute names GetNodeInfo, which
 * supplies the node's name "new", its category and its description.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Persistence;
using SoltaNor.Ext.Objects;
using System.Reflection;
using SoltaNor.Ext.Visual;
using System.Windows.Forms;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Dieser Node repräsentiert einen CLR-Konstruktor. Dieser wird durch den selber anzulegende
    /// Konstruktor-Selector explizit festgelegt.
    /// </summary>
    [StaticNodeInfo(typeof(NConstructor), "GetNodeInfo")]
    public class NConstructor : NAbstractMethodBase
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("new", ".NET", "Erzeugt .NET-Objekte");
        }

        /// <summary>
        /// Only ConstructorInfo arguments pass the cast. A null passes through unchanged to the
        /// constructor.
        /// </summary>
        public static NConstructor Creator(MemberInfo memberInfo)
        {
            return new NConstructor((ConstructorInfo)memberInfo);
        }


        // ==========================================================================
        // == Attribute
        // ==========================================================================


        private static ConstructorSelector selector = null;

        // ==========================================================================
        // == Methoden
        // ==========================================================================


        public NConstructor() { }

        public NConstructor(ConstructorInfo constructorInfo)
            : base(constructorInfo) { }


        protected override void CheckMethodBase(MethodBase mI)
        {
            // Checks run in order: null, then type, then ClrTools.CheckConstructor, whose reason
            // text becomes the ArgumentException message.
            if (mI == null) { throw new ArgumentNullException("mI"); }
            if (!(mI is ConstructorInfo)) { throw new ArgumentException("Die übergebene Methode ist kein Constructor.", "mI"); }
            string reason;
            if (!ClrTools.CheckConstructor((ConstructorInfo)mI, out reason)) { throw new ArgumentException(reason, "mI"); }
        }
        
        protected override string ReturnOutPortId
        {
	        get { return "instance"; }
        }

        protected override string ReturnOutName
        {
            get { return "Instanz"; }
        }

        protected override Type ReturnType
        {
            get
            {
                if (ConstructorInfo == null) return null;
                // ReflectedType is the type the constructor was obtained from. For example, a
                // StringBuilder constructor yields an output typed StringBuilder.
                return ConstructorInfo.ReflectedType;
            }
        }

        protected override bool IsMethodStatic
        {
            // A constructor is invoked without an existing target object, so this node reports
            // itself as static.
            get { return true; }
        }

        private ConstructorInfo ConstructorInfo
        {
            get { return (ConstructorInfo)base.MethodBase; }
            set { base.MethodBase = value; }
        }

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt)
        {
            if (selector == null)
            {
                selector = new ConstructorSelector();
                selector.Dock = DockStyle.Fill;
            }

            ctrlPanelExt.Control = selector;
            ctrlPanelExt.Show += ctrlPanelExt_Show;
            ctrlPanelExt.Hide += ctrlPanelExt_Hide;
        }

        private void ctrlPanelExt_Hide(object sender, EventArgs e)
        {
            selector.ConstructorSelected -= ConstructorSelector_ConstructorSelected;
        }

        private void ctrlPanelExt_Show(object sender, EventArgs e)
        {
            selector.Constructor = ConstructorInfo;
            selector.ConstructorSelected += ConstructorSelector_ConstructorSelected;
        }

        private void ConstructorSelector_ConstructorSelected(object sender, EventArgs e)
        {
            ConstructorInfo = ((ConstructorSelector)sender).Constructor;
        }

        public override void OnStore(IPropertyWriter pw)
        {
            base.OnStore(pw);

            if (ConstructorInfo != null)
            {
                pw.WriteProperty("constructor", "\n" + ClrTools.GetDescriptor(ConstructorInfo));
            }
        }

        public override void OnRestore(IPropertyReader pr)
        {
            base.OnRestore(pr);

            string constructorDescriptor = pr.ReadPropertyAsString("constructor", null);
            if (constructorDescriptor != null)
            {
                try
                {
                    // On a lookup failure the exception is traced as a warning and the previous
                    // constructor stays. Nothing is written for nodes without a constructor, so
                    // they restore with none.
                    ConstructorInfo = ClrTools.FindConstructor(constructorDescriptor);

                    if (selector != null)
                    {
                        selector.Constructor = ConstructorInfo;
                    }
                }
                catch (Exception ex)
                {
                    TraceWarning(432, "Ein Constructor wurde nicht gefunden.", ex);
                }
            }
        }

        protected override System.Drawing.Image GetInteractionSymbol1()
        {
            return imgList.Images["Constructor"];
        }

        protected override string GetTextLine2()
        {
            if (base.MethodBase == null) { return ""; }
            // Shows, for example, "new StringBuilder", and is empty while no constructor is set.
            return "new " + base.MethodBase.ReflectedType.Name;
        }
    }
}
