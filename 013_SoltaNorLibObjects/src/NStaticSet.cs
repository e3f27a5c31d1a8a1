/*
 * Exposes a static .NET property as a node that writes the token on its value input into that
 * property. Init sets up a value input typed through a shared provider, plus an optional trigger
 * input and a trigger output. InitPorts gives the provider the property's type and activates the
 * node. Work writes the value with no target instance and passes the input token's state on to the
 * trigger output. An unset input gives a not-set trigger, and a failed write gives none.
 */
using System;
using SoltaNor.Core;
using System.Reflection;
using SoltaNor.Ext.Objects;
using System.Drawing;

namespace SoltaNor.Lib.Objects
{
    [StaticNodeInfo(typeof(NStaticSet), "GetNodeInfo")]
    public class NStaticSet : NAbstractProperty
    {
        #region Node Infos

        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("static set", ".NET", "Schreibt ein statisches .NET-Property");
        }

        /// <summary>
        /// Casts the member to PropertyInfo, so passing any other kind of member throws
        /// InvalidCastException.
        /// </summary>
        public static NStaticSet Creator(MemberInfo memberInfo)
        {
            return new NStaticSet((PropertyInfo)memberInfo);
        }

        #endregion

        #region Ctors

        public NStaticSet()
            : base()
        {
            
        }
        public NStaticSet(PropertyInfo propertyInfo)
            : base(propertyInfo)
        {
          
        }

        #endregion

        #region Init
        protected override void Init()
        {
            base.Init();

            AttachExtension(valueTypeProvider = new InPortSingleDataTypeProvider());
            valueIP = new InPort(this, "value", valueTypeProvider);

            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        /// <summary>
        /// Rejects null with ArgumentNullException, and any property that ClrTools.CheckPropertySet
        /// refuses with ArgumentException carrying its reason.
        /// </summary>
        protected override void CheckPropertyInfo(PropertyInfo pI)
        {
            if (pI == null)
                throw new ArgumentNullException("pI");

            string info;
            if (!ClrTools.CheckPropertySet(pI, true, out info))
                throw new ArgumentException(info, "pI");
        }

        protected override void InitPorts()
        {
            valueTypeProvider.SupportedDataType = (propertyInfo == null) ? null : propertyInfo.PropertyType;
            Activate();
        }

        protected override void InitSelector(PropertySelector selector)
        {
            selector.MustBeStatic = true;
            selector.Writeable = true;
        }
        #endregion

        #region Ports

        InPortSingleDataTypeProvider valueTypeProvider;
        InPort valueIP;
        InPort triggerIP;
        OutPort triggerOP;

        #endregion

        #region Work

        public override void Work(TokenSet ts)
        {
            if (propertyInfo == null)
                return;

            Token valueToken = ts[valueIP];
            // Only the NotSet state skips the write; every other state is written and then copied
            // onto the trigger.
            if (valueToken.State != TokenState.NotSet)
            {
                try
                {
                    propertyInfo.SetValue(null, valueToken.Value, EMPTY_OBJECT_ARRAY);
                    // The trigger carries the value token's state, not a fixed Valid, so the
                    // value's state reaches nodes downstream.
                    triggerOP.UpdateToken(ControlTrigger.Instance, valueToken.State, ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (TargetInvocationException)
                {
                    // When the setter itself throws, the node quietly stops and sends no trigger
                    // token at all.
                    return;
                }
                catch (Exception ex)
                {
                    // Other failures, such as a value of the wrong type, are traced as warning
                    // 443, and no trigger is sent.
                    TraceWarning(443, "Schreiben der statischen Eigenschaft fehlgeschlagen.", ex);
                    return;
                }
            }
            else
            {
                // With no value there is nothing to write, but the trigger output is still marked
                // not set for this stream and index.
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        #endregion

        #region Icon
        protected override Image GetInteractionSymbol1()
        {
            return NWrapperBase.imgList.Images["Properties_Static"];
        }

        protected override Image GetInteractionSymbol2()
        {
            return NWrapperBase.imgList.Images["Push"];
        }
        #endregion
    }
}
