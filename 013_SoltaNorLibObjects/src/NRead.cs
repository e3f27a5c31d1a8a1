using System;
using System.Reflection;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Objects;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;

namespace SoltaNor.Lib.Objects
{
    /// <summary>
    /// Bietet eine Schnittstelle für .NET-Felder.
    /// </summary>    
    [StaticNodeInfo(typeof(NRead), "GetNodeInfo")]
    public class NRead : NAbstractField
    {
        /// <summary>
        /// Beschreibt diesen Knoten.
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("read", ".NET", "Liest ein .NET-Feld");
        }

        /// <summary>
        /// Erstellt einen Leseknoten zum gegebenen Feld.
        /// </summary>
        /// <param name="memberInfo">
        /// Das Feld das er repräsentieren soll.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Wenn <paramref name="memberInfo"/> null ist.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Wenn <paramref name="memberInfo"/> nicht den Anforderungen des Knoten entspricht.
        /// </exception>
        /// <returns>Der neue Knoten.</returns>
        public static NRead Creator(MemberInfo memberInfo)
        {
            // A MemberInfo that is not a FieldInfo throws InvalidCastException rather than
            // ArgumentException.
            return new NRead((FieldInfo)memberInfo);
        }

        /// <summary>
        /// Erstellt einen neuen Leseknoten ohne Feld.
        /// </summary>
        public NRead()
            : base()
        {
        }

        /// <summary>
        /// Erstellt einen neuen Leseknoten zum gegebenen Feld.
        /// </summary>
        /// <param name="fieldInfo">Das Feld, welches reporesentiert werden soll.</param>
        public NRead (FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        #region Knoteninitialisierung aus Protbeschreibung

        /// <summary>
        /// Erstellt die Ports.
        /// </summary>
        protected override void Init()
        {
            // 1. Instanzeingabe
            // 2. Triggereingabe
            // 3. Wertausgabe bei jedem Trigger
            // 4. Triggerausgabe bei jedem Trigger

            base.Init();

            instanceTypeProvider = new InPortSingleDataTypeProvider();
            // The type providers are attached as extensions, which NEvent does not do with its
            // own.
            AttachExtension(instanceTypeProvider);
            instanceIP = new InPort(this, "instance", instanceTypeProvider);

            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };

            valueTypeProvider = new OutPortDataTypeProvider();
            AttachExtension(valueTypeProvider);
            valueOP = new OutPort(this, "value", valueTypeProvider);

            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }


        /// <summary>
        /// Überprüft ob der Feldtyp für diesen Knoten zulässig ist.
        /// </summary>
        /// <param name="fI">Das zu überprüfende Feld.</param>
        /// <remarks> 
        /// Lehnt statische Felder, Felder des Typs Boolean, Strings etc., 
        /// Felder von <see cref="System.ValueType"/> Types, void, etc. ab.
        /// </remarks>
        protected override void CheckFieldInfo(FieldInfo fI)
        {
            if (fI == null)
                throw new ArgumentNullException("fI");

            string msg;
            // The flags ask for an instance field (not static) that need not be writable.
            if (!ClrTools.CheckField(fI, false, false, out msg))
                throw new ArgumentException(msg, "fI");
        }


        /// <summary>
        /// Aktualisiert die In-/OutPorts.
        /// </summary>
        protected override void InitPorts()
        {
            if (fieldInfo != null)
            {
                instanceTypeProvider.SupportedDataType = fieldInfo.ReflectedType;
                valueTypeProvider.SupportedDataType = fieldInfo.FieldType;

                // Wenn dieser Knoten eine Komponente bedient, diese sperren; je mehr umso besser.
                if (fieldInfo.ReflectedType.IsSubclassOf(typeof(System.ComponentModel.Component)))
                    Parallelizing = Parallelizing.Synchron;
            }
            else
            {
                instanceTypeProvider.SupportedDataType = null;
                valueTypeProvider.SupportedDataType = null;
            }
            // Activate runs after every port change, so the node reads again with the new field.
            Activate();
        }


		/// <summary>
		/// Entscheidet ob der zur Auswahl stehende Field-Type statisch/dynamisch und
		/// beschreibbar/nur schreibbar sein soll.
		/// </summary>
		protected override void InitSelector(FieldSelector selector)
		{
			selector.MustBeStatic = false;
			selector.Writeable = false;
		}
        #endregion

        #region Arbeitsmethoden

        /// <summary>
        /// Wertet das Token aus, reicht ggf. den Wert weiter.
        /// </summary>
        public override void Work(TokenSet ts)
        {
            if (fieldInfo == null)
                return;

            // The trigger is left out of the minimum, so only the instance state decides whether a
            // read happens.
            ts.ExcludeFromMinMaxCalculation(triggerIP.Name);
            TokenState state = ts.MinTokenState;
            if (state != TokenState.NotSet)
            {
                // A null instance falls through to the NotSet outputs below, the same as a missing
                // token.
                if (ts[instanceIP].Value != null)
                {
                    object target = ts[instanceIP].Value;
                    try
                    {
                        object value = fieldInfo.GetValue(target);
                        // The value keeps the input's state, for example a Bad instance gives a
                        // Bad value.
                        valueOP.UpdateToken(value, state, ts.StreamOfSet, ts.IndexOfSet);
                        triggerOP.UpdateToken(ControlTrigger.Instance, state, ts.StreamOfSet, ts.IndexOfSet);

                    }
                    catch (TargetInvocationException)
                    {
                        // Only the value is marked NotSet here; the trigger output is left as it
                        // was. Other exceptions only log and write no output.
                        valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                    }
                    catch (Exception ex)
                    {
                        TraceWarning(439, "Lesen des Feldes fehlgeschlagen.", ex);
                    }
                    // Returns so that the NotSet outputs below do not overwrite the result.
                    return;
                }
            }
            valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
        #endregion

        #region Implementierung von NWrapperBase

        /// <summary>
        /// Eigangsport für die Instanz.
        /// </summary>
        InPort instanceIP;

        /// <summary>
        /// Zulässiger Typ der Instanz.
        /// </summary>
        InPortSingleDataTypeProvider instanceTypeProvider;

        /// <summary>
        /// Eingang für das Triggersignal.
        /// </summary>
        InPort triggerIP;

        /// <summary>
        /// Typprovider für die Ausgabe.
        /// </summary>
        OutPortDataTypeProvider valueTypeProvider;

        /// <summary>
        /// Ausgang für den im Feld enthaltenen Wert.
        /// </summary>
        OutPort valueOP;
        
        /// <summary>
        /// Das Triggersignal wird bei jeden Aufruf von <see cref="Work"/> ausgegeben.
        /// </summary>
        OutPort triggerOP;

        protected override Image GetInteractionSymbol2()
        {
            // Readonly fields show no pull symbol.
            if (fieldInfo != null && !fieldInfo.IsInitOnly)
                return imgList.Images["Pull"];
            return null;
        }

        #endregion
    }
}
