/*
 * Reads one .NET property from the object arriving on the instance port and emits its value,
 * together with a control trigger, for each token set. The property comes from the constructor or
 * from the shared PropertySelector, which this node sets to Writeable and MustBeStatic both false.
 * CheckPropertyInfo rejects anything ClrTools.CheckPropertyGet refuses. InitPorts then types the
 * instance input with the property's reflected type and the value output with its property type.
 * An optional trigger input takes part in the token set but not in its state.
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
    /// Dieser Node repräsentiert einen CLR-Get-Property-Aufruf. Das Property wird über einen
    /// PropertySelector festgelegt und beim Speichern mit abgelegt.
    /// </summary>
    [StaticNodeInfo(typeof(NGet), "GetNodeInfo")]
    public class NGet : NAbstractProperty
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("get", ".NET", "Liest ein .NET-Property");
        }

        public static NGet Creator(MemberInfo memberInfo)
        {
            return new NGet((PropertyInfo)memberInfo);
        }

        // ========================================================================
        // == Attribute
        // ========================================================================

        InPortSingleDataTypeProvider instanceTypeProvider;
        InPort instanceIP;
        InPort triggerIP;
        OutPortDataTypeProvider valueTypeProvider;
        OutPort valueOP;
        OutPort triggerOP;


        // ========================================================================
        // == Methoden
        // ========================================================================

        public NGet() { }

        public NGet(PropertyInfo propertyInfo)
            : base(propertyInfo) { }

        protected override void Init()
        {
            base.Init();

            this.AttachExtension(instanceTypeProvider = new InPortSingleDataTypeProvider());
            instanceIP = new InPort(this, "instance", instanceTypeProvider);
            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };
            this.AttachExtension(valueTypeProvider = new OutPortDataTypeProvider());
            valueOP = new OutPort(this, "value", valueTypeProvider);
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        protected override void CheckPropertyInfo(PropertyInfo pI)
        {
            if (pI == null) { throw new ArgumentNullException("pI"); }
            string reason;
            if (!ClrTools.CheckPropertyGet(pI, false, out reason)) { throw new ArgumentException(reason, "pI"); }
        }

        protected override void InitPorts()
        {
            if (propertyInfo != null)
            {
                // Example: String.Length types the instance input as String and the value output
                // as Int32.
                instanceTypeProvider.SupportedDataType = propertyInfo.ReflectedType;
                valueTypeProvider.SupportedDataType = propertyInfo.PropertyType;
                // Component-derived types are not thread-safe: the node runs Synchron.
                if (propertyInfo.ReflectedType.IsSubclassOf(typeof(System.ComponentModel.Component)))
                {
                    this.Parallelizing = Parallelizing.Synchron;
                }
            }
            else
            {
                instanceTypeProvider.SupportedDataType = null;
                valueTypeProvider.SupportedDataType = null;
            }

            // Called in both branches, after the provider types are in place.
            Activate();
        }

        protected override void InitSelector(PropertySelector selector)
        {
            selector.MustBeStatic = false;
            selector.Writeable = false;
        }

        public override void Work(TokenSet ts)
        {
            if (propertyInfo == null) return;

            // Der Trigger-Stream wird bei der Min/Max-Berechnung ignoriert
            ts.ExcludeFromMinMaxCalculation(triggerIP.Name);
            // Taken after the exclusion, so the state reflects the data inputs rather than
            // triggerIn.
            TokenState state = ts.MinTokenState;

            // A null instance is treated like a missing one. Both outputs receive NotSet tokens
            // for this set index, and the getter is not called.
            if (state != TokenState.NotSet && ts[instanceIP].Value != null)
            {
                // Lesen der Eingabewerte
                object instance = ts[instanceIP].Value;

                try
                {
                    // The value token carries the same state, stream and index as the input set,
                    // so downstream nodes see it aligned with the instance that produced it.
                    object value = propertyInfo.GetValue(instance, EMPTY_OBJECT_ARRAY);
                    valueOP.UpdateToken(value, state, ts.StreamOfSet, ts.IndexOfSet);
                    triggerOP.UpdateToken(ControlTrigger.Instance, state, ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (TargetInvocationException)
                {
                    // A getter that throws yields NotSet on value only, and triggerOut gets no
                    // token for this set. Any other exception, such as a target of the wrong type,
                    // is only traced, and neither output is updated.
                    valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (Exception ex)
                {
                    TraceWarning(438, "Lesen der Eigenschaft fehlgeschlagen.", ex);
                }
            }
            else
            {
                valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        protected override System.Drawing.Image GetInteractionSymbol1()
        {
            // Read-only properties get their own icon. The Pull symbol appears only when the
            // property could also be written.
            return imgList.Images[(propertyInfo != null && !propertyInfo.CanWrite) ? "Properties_Readonly" : "Properties"];
        }

        protected override System.Drawing.Image GetInteractionSymbol2()
        {
            return (propertyInfo != null && propertyInfo.CanWrite) ? imgList.Images["Pull"] : null;
        }
    }
}
