/*
 * Writes a value into one .NET property of the object arriving on the instance port, then emits a
 * control trigger carrying the input's state, stream and index. The property is passed in at
 * construction or chosen in the shared PropertySelector, which this node switches to writeable
 * properties. CheckPropertyInfo rejects anything ClrTools.CheckPropertySet refuses. InitPorts
 * types the instance input with the property's reflected type and the value input with its
 * property type. There is no value output, so the trigger is the only sign that the write
 * happened.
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
    /// Diese Klasse repräsentiert einen Node, der den Wert eines statischen/dynamischen Properties
    /// eines CLR-Objekts, welches ein Property übergeben wird, mit dem Wert ersetzt, der über einen weiteren InPort
    /// übergeben wird.
    /// 
    /// Die Property-Information muss für den Knoten mit Hilfe eines PropertysSelectors, welcher für den Knoten
    /// definiert wurde, zugewiesen werden.
    /// 
    /// Dabei muss das Property muss für den Knoten beschreibbar sein.
    /// </summary>
    [StaticNodeInfo(typeof(NSet), "GetNodeInfo")]
    public class NSet : NAbstractProperty
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("set", ".NET", "Schreibt ein .NET-Property");
        }

        public static NSet Creator(MemberInfo memberInfo)
        {
            return new NSet((PropertyInfo)memberInfo);
        }


        // ========================================================================
        // == Attribute
        // ========================================================================

        InPortSingleDataTypeProvider instanceTypeProvider;
        InPort instanceIP;
        InPortSingleDataTypeProvider valueTypeProvider;
        InPort valueIP;
        InPort triggerIP;
        OutPort triggerOP;


        // ========================================================================
        // == Methoden
        // ========================================================================

        public NSet() { }

        public NSet(PropertyInfo propertyInfo)
            : base(propertyInfo) { }

        protected override void Init()
        {
            base.Init();

            this.AttachExtension(instanceTypeProvider = new InPortSingleDataTypeProvider());
            instanceIP = new InPort(this, "instance", instanceTypeProvider);
            this.AttachExtension(valueTypeProvider = new InPortSingleDataTypeProvider());
            valueIP = new InPort(this, "value", valueTypeProvider);

            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        protected override void CheckPropertyInfo(PropertyInfo pI)
        {
            if (pI == null) { throw new ArgumentNullException("pI"); }
            string reason;
            if (!ClrTools.CheckPropertySet(pI, false, out reason)) { throw new ArgumentException(reason, "pI"); }
        }

        protected override void InitPorts()
        {
            if (propertyInfo != null)
            {
                instanceTypeProvider.SupportedDataType = propertyInfo.ReflectedType;
                valueTypeProvider.SupportedDataType = propertyInfo.PropertyType;
                // Same rule as the getter node: properties reflected from Component subclasses run
                // Synchron.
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

            Activate();
        }

        protected override void InitSelector(PropertySelector selector)
        {
            selector.MustBeStatic = false;
            // Writeable must be switched on again at each Show because getter nodes share this
            // selector and switch it off.
            selector.Writeable = true;
        }

        public override void Work(TokenSet ts)
        {
            if (propertyInfo == null) return;

            // Der Trigger-Stream wird bei der Min/Max-Berechnung ignoriert
            ts.ExcludeFromMinMaxCalculation(triggerIP.Name);
            TokenState state = ts.MinTokenState;

            // Uses a greater-than test where the getter and field nodes test for inequality, so
            // any state ordered below NotSet also skips the write. A null value input is not
            // checked and goes on to SetValue.
            if (state > TokenState.NotSet && ts[instanceIP].Value != null)
            {
                // Lesen der Eingabewerte
                object instance = ts[instanceIP].Value;
                object value = ts[valueIP].Value;

                try
                {
                    // For a non-indexed property the empty array means no index arguments. If
                    // SetValue fails, the trigger below is not emitted.
                    propertyInfo.SetValue(instance, value, EMPTY_OBJECT_ARRAY);
                    triggerOP.UpdateToken(ControlTrigger.Instance, state, ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (TargetInvocationException) { }
                catch (Exception ex)
                {
                    // A setter that throws is swallowed without a trace or an output. Other
                    // failures, such as a value of the wrong type, are traced as warnings. In both
                    // cases triggerOut gets no token for this set.
                    TraceWarning(440, "Schreiben der Eigenschaft fehlgeschlagen.", ex);
                }
            }
            else
            {
                // With no usable input, only a NotSet trigger is sent, so downstream nodes still
                // receive a token for this set index.
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        protected override System.Drawing.Image GetInteractionSymbol2()
        {
            // Always the Push symbol, whereas the getter shows Pull only for writeable properties.
            return imgList.Images["Push"];
        }
    }
}
