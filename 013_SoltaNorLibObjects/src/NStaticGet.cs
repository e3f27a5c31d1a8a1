/*
 * Exposes a static .NET property as a node that reads it whenever it fires. Init builds an
 * optional trigger input, a value output and a trigger output, with the value output typed through
 * a shared provider. InitPorts points that provider at the property's type and then activates the
 * node. Work reads the property with no target instance and sends the value and a control trigger
 * on the token set's stream and index. If the getter throws, only the value output is marked not
 * set.
 */
using System;
using System.Reflection;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;

namespace SoltaNor.Lib.Objects
{
    [StaticNodeInfo(typeof(NStaticGet), "GetNodeInfo")]
    public class NStaticGet : NAbstractProperty
    {
        #region Node Infos

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("static get", ".NET", "Liest ein statisches .NET-Property");
        }

        /// <summary>
        /// Casts the member to PropertyInfo, so passing any other kind of member throws
        /// InvalidCastException.
        /// </summary>
        public static NStaticGet Creator(MemberInfo memberInfo)
        {
            return new NStaticGet((PropertyInfo)memberInfo);
        }

        #endregion

        #region Ctors

        public NStaticGet()
            : base()
        {
            
        }

        public NStaticGet(PropertyInfo propertyInfo)
            : base(propertyInfo)
        {

        }

        #endregion

        #region Init
        protected override void Init()
        {
            base.Init();

            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };

            // The provider is stored in the field inside the AttachExtension call, so it exists
            // before the value port is built with it, and InitPorts later changes the type on that
            // same instance.
            AttachExtension(valueTypeProvider = new OutPortDataTypeProvider());
            valueOP = new OutPort(this, "value", valueTypeProvider);
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        /// <summary>
        /// Rejects null with ArgumentNullException, and any property that ClrTools.CheckPropertyGet
        /// refuses with ArgumentException carrying the reason that call gives back.
        /// </summary>
        protected override void CheckPropertyInfo(PropertyInfo pI)
        {
            if (pI == null)
                throw new ArgumentNullException("pI");

            string info;
            if (!ClrTools.CheckPropertyGet(pI, true, out info))
                throw new ArgumentException(info, "pI");            
        }

        protected override void InitSelector(PropertySelector selector)
        {
            selector.MustBeStatic = true;
            selector.Writeable = false;
        }

        #endregion

        #region Ports
        InPort triggerIP;
        OutPortDataTypeProvider valueTypeProvider;
        OutPort valueOP;
        OutPort triggerOP;

        protected override void InitPorts()
        {
            // With no property the value type becomes null; otherwise it is PropertyType, for
            // example Int32 for a static int property.
            valueTypeProvider.SupportedDataType = (propertyInfo == null) ? null : propertyInfo.PropertyType;
            Activate();
        }
        #endregion

        #region Work
        public override void Work(TokenSet ts)
        {
            // A node without a property produces no output at all, not even a not-set token.
            if (propertyInfo == null)
                return;
            try
            {
                // The null target works only because the property is static; the empty array
                // serves as the index argument list.
                object value = propertyInfo.GetValue(null, EMPTY_OBJECT_ARRAY);
                valueOP.UpdateToken(value, TokenState.Valid, ts.StreamOfSet, ts.IndexOfSet);
                triggerOP.UpdateToken(ControlTrigger.Instance, TokenState.Valid, ts.StreamOfSet, ts.IndexOfSet);
            }
            catch (TargetInvocationException)
            {
                // A TargetInvocationException means the getter itself threw, so only the value
                // output is marked not set and no trigger is sent.
                valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                return;
            }
            catch (Exception ex)
            {
                // Any other failure is traced as warning 441, and neither output receives a token.
                TraceWarning(441, "Lesen der statischen Eigenschaft fehlgeschlagen.", ex);
            }
        }

        #endregion

        #region Icon
        protected override Image GetInteractionSymbol1()
        {
            // A missing property falls through to the plain static symbol.
            if (propertyInfo != null && !propertyInfo.CanWrite)
            {
                return NWrapperBase.imgList.Images["Properties_Readonly_Static"];
            }
            else
            {
                return NWrapperBase.imgList.Images["Properties_Static"];
            }
        }

        protected override Image GetInteractionSymbol2()
        {
            // The pull symbol appears only for writable properties; read-only or missing ones get
            // no second symbol.
            if (propertyInfo != null && propertyInfo.CanWrite)
            {
                return NWrapperBase.imgList.Images["Pull"];
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
