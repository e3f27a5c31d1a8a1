/*
 * Writes a value into one .NET field of the object arriving on the instance port, then emits a
 * control trigger with the input's state, stream and index. The FieldInfo is held by the base
 * class and comes from the constructor or from a FieldSelector, which InitSelector sets to
 * writeable, non-static fields. CheckFieldInfo rejects anything ClrTools.CheckField refuses.
 * InitPorts types the instance input with the field's reflected type and the value input with its
 * field type. The flow mirrors the property setter node, with FieldInfo.SetValue in place of
 * PropertyInfo.SetValue.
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
    /// Diese Klasse repräsentiert einen Node, der den Wert eines statischen/dynamischen Feldes eines
    /// CLR-Objekts, welches über einen InPort übergeben wird, mit dem Wert ersetzt, der über einen weiteren InPort
    /// übergeben wird.
    /// 
    /// Die Feld-Information muss für den Knoten mit Hilfe eines FieldSelectors, welcher für den Knoten
    /// definiert wurde, zugewiesen werden.
    /// 
    /// Dabei muss das Feld muss für den Knoten beschreibbar sein.
    /// </summary>
    [StaticNodeInfo(typeof(NWrite), "GetNodeInfo")]
    public class NWrite : NAbstractField
    {
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("write", ".NET", "Schreibt ein .NET-Feld");
        }

        public static NWrite Creator(MemberInfo memberInfo)
        {
            return new NWrite((FieldInfo)memberInfo);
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

        public NWrite()
        {
        }

        public NWrite(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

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

        protected override void CheckFieldInfo(FieldInfo fI)
        {
            if (fI == null) { throw new ArgumentNullException("fI"); }
            string reason;
            // The two flags are false and true, the same values InitSelector gives MustBeStatic
            // and Writeable.
            if (!ClrTools.CheckField(fI, false, true, out reason)) { throw new ArgumentException(reason, "fI"); }
        }

        protected override void InitPorts()
        {
            if (fieldInfo != null)
            {
                instanceTypeProvider.SupportedDataType = fieldInfo.ReflectedType;
                // Example: a public Int32 field X on a class Point types instance as Point and
                // value as Int32.
                valueTypeProvider.SupportedDataType = fieldInfo.FieldType;
                // Nodes on Component types switch to the Synchron Parallelizing setting.
                if (fieldInfo.ReflectedType.IsSubclassOf(typeof(System.ComponentModel.Component)))
                {
                    this.Parallelizing = Parallelizing.Synchron;
                }
            }
            else
            {
                instanceTypeProvider.SupportedDataType = null;
                valueTypeProvider.SupportedDataType = null;
            }

            // Runs in both branches, once the provider types are in place.
            Activate();
        }

        protected override void InitSelector(FieldSelector selector)
        {
            selector.MustBeStatic = false;
            selector.Writeable = true;
        }

        public override void Work(TokenSet ts)
        {
            if (fieldInfo == null) return;

            // Der Trigger-Stream wird bei der Min/Max-Berechnung ignoriert
            ts.ExcludeFromMinMaxCalculation(triggerIP.Name);
            TokenState state = ts.MinTokenState;

            // Tested with inequality, so only the NotSet state or a null instance leads to a
            // NotSet trigger. The value itself is not checked for null.
            if (state != TokenState.NotSet && ts[instanceIP].Value != null)
            {
                // Lesen der Eingabewerte
                object instance = ts[instanceIP].Value;
                object value = ts[valueIP].Value;

                try
                {
                    // Fields need no index array. On a failure the trigger is skipped, so
                    // downstream nodes get no token for this set.
                    fieldInfo.SetValue(instance, value);
                    triggerOP.UpdateToken(ControlTrigger.Instance, state, ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (TargetInvocationException) { }
                catch (Exception ex)
                {
                    // Other failures, such as a target or value of the wrong type, are traced as
                    // warnings. Exceptions thrown from invocation are swallowed silently.
                    TraceWarning(445, "Schreiben des Feldes fehlgeschlagen.", ex);
                }
            }
            else
            {
                // Downstream nodes still receive a token for this index even when nothing was
                // written.
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        protected override System.Drawing.Image GetInteractionSymbol2()
        {
            // Always the Push symbol. The first symbol is left to the base class.
            return imgList.Images["Push"];
        }
    }
}
