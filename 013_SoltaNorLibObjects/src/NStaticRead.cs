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
    /// Bietet eine Schnittstelle für statische .NET-Felder an.
    /// </summary>
    [StaticNodeInfo(typeof(NStaticRead), "GetNodeInfo")]
    public class NStaticRead : NAbstractField
    {
        /// <summary>
        /// Beschreibt diesen Knoten.
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("static read", ".NET", "Liest ein statisches .NET-Feld");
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
        public static NStaticRead Creator(MemberInfo memberInfo)
        {
            return new NStaticRead((FieldInfo)memberInfo);
        }

        /// <summary>
        /// Erstellt einen neuen Leseknoten ohne Feld.
        /// </summary>
        public NStaticRead()
            : base()
        {
        }

        /// <summary>
        /// Erstellt einen neuen Leseknoten zum gegebenen Feld.
        /// </summary>
        /// <param name="fieldInfo">Das Feld, welches reporesentiert werden soll.</param>
        public NStaticRead(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }

        #region Knoteninitialisierung aus Protbeschreibung

        /// <summary>
        /// Erstellt die Ports.
        /// </summary>
        protected override void Init()
        {
            // 1. Triggereingabe
            // 2. Wertausgabe bei jedem Trigger
            // 3. Triggerausgabe bei jedem Trigger

            base.Init();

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
        /// Lehnt nichtstatische Felder, Felder des Typs Boolean, Strings etc., 
        /// Felder von <see cref="System.ValueType"/> Types, void, etc. ab.
        /// </remarks>
        protected override void CheckFieldInfo(FieldInfo fI)
        {
            if (fI == null)
                throw new ArgumentNullException("fI");

            string msg;
            // The flags ask for a static field that need not be writable.
            if (!ClrTools.CheckField(fI, true, false, out msg))
                throw new ArgumentException(msg, "fI");
        }

		/// <summary>
		/// Entscheidet ob der zur Auswahl stehende Field-Type statisch/dynamisch und
		/// beschreibbar/nur schreibbar sein soll.
		/// </summary>
		protected override void InitSelector(FieldSelector selector)
		{
			selector.MustBeStatic = true;
			selector.Writeable = false;
		}
        

        /// <summary>
        /// Aktualisiert die In-/OutPorts.
        /// </summary>
        protected override void InitPorts()
        {
            valueTypeProvider.SupportedDataType = (fieldInfo != null) ? fieldInfo.FieldType : null;
            Activate();
        }
        #endregion

        #region Arbeitsmethoden

        /// <summary>
        /// Wertet das Token aus, reicht ggf. den Wert weiter.
        /// </summary>
        public override void Work(TokenSet ts)
        {
            // The trigger input is never read; every Work call reads the field once.
            if (fieldInfo == null)
                return;
            try
            {
                // A static field is read with a null target.
                object value = fieldInfo.GetValue(null);
                // The state is always Valid, since there is no input token whose state could pass
                // through.
                valueOP.UpdateToken(value, TokenState.Valid, ts.StreamOfSet, ts.IndexOfSet);
                triggerOP.UpdateToken(ControlTrigger.Instance, TokenState.Valid, ts.StreamOfSet, ts.IndexOfSet);

            }
            catch (TargetInvocationException)
            {
                valueOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
            catch (Exception ex)
            {
                TraceWarning(442, "Lesen des statischen Feldes fehlgeschlagen.", ex);
            }
        }

        #endregion

        #region Implementieren von NWrapperBase

        /// <summary>
        /// Eingabe für den triggerwert.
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

        protected override Image GetInteractionSymbol1()
        {
            // In an enum, fields other than value__ are the members; value__ is the underlying
            // instance field.
            if (fieldInfo != null)
                return imgList.Images[(fieldInfo.ReflectedType.IsEnum && !fieldInfo.Name.Equals("value__"))
                    ? "EnumItem" : (fieldInfo.IsLiteral ? "Constant" : "Field_Static")];
            return imgList.Images["Field_Static"];
        }

        protected override Image GetInteractionSymbol2()
        {
            // Enum members, constants and readonly fields cannot change, so no pull symbol is
            // shown for them.
            if (fieldInfo != null && 
                !(fieldInfo.ReflectedType.IsEnum && !fieldInfo.Name.Equals("value__")) 
                && !fieldInfo.IsLiteral
                && !fieldInfo.IsInitOnly)
                return imgList.Images["Pull"];
            return null;
        }
        #endregion
    }
}
