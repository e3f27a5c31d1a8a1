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
    [StaticNodeInfo(typeof(NStaticWrite), "GetNodeInfo")]
    public class NStaticWrite : NAbstractField
    {
        /// <summary>
        /// Beschreibt diesen Knoten.
        /// </summary>
        public static NodeInfoAttribute GetNodeInfo()
        {
            return new NodeInfoAttribute("static write", ".NET", "Schreibt ein statisches .NET-Field");
        }

        /// <summary>
        /// Erstellt einen Schreibknoten zum gegebenen Feld.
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
        public static NStaticWrite Creator(MemberInfo memberInfo)
        {
            return new NStaticWrite((FieldInfo)memberInfo);
        }

        /// <summary>
        /// Erstellt einen neuen Schreibknoten ohne Feld.
        /// </summary>
        public NStaticWrite()
            : base()
        {
        }

        /// <summary>
        /// Erstellt einen neuen Schreibknoten zum gegebenen Field.
        /// </summary>
        /// <param name="fieldInfo">Das Field, welches reporesentiert werden soll.</param>
        public NStaticWrite(FieldInfo fieldInfo)
            : base(fieldInfo)
        {
        }


        #region Knoteninitialisierung aus Protbeschreibung

        /// <summary>
        /// Erstellt die Ports.
        /// </summary>
        protected override void Init()
        {
            // 1.Wert-Eingabe
            // 2.Triggereingabe
            // 3.Triggerausgabe

            base.Init();

            valueTypeProvider = new InPortSingleDataTypeProvider();
            AttachExtension(valueTypeProvider);
            valueIP = new InPort(this, "value", valueTypeProvider);

            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

         /// <summary>
        /// Überprüft ob der Feldtyp für diesen Knoten zulässig ist.
        /// </summary>
        /// <param name="fI">Das zu überprüfende Field.</param>
        /// <remarks> 
        /// Lehnt nichtstatische Felder, statische Readonly-Felder Felder des Typs Boolean, Strings etc., 
        /// Felder von <see cref="System.ValueType"/> Types, void, etc. ab.
        /// </remarks>
        protected override void CheckFieldInfo(FieldInfo fI)
        {
            if (fI == null)
                throw new ArgumentNullException("fI");

            string msg;
            // The flags ask for a static field that must be writable.
            if (!ClrTools.CheckField(fI, true, true, out msg))
                throw new ArgumentException(msg, "fI");
        }


        /// <summary>
        /// Aktualisiert die In-/OutPorts
        /// </summary>
        protected override void InitPorts()
        {
            valueTypeProvider.SupportedDataType = (fieldInfo != null) ? fieldInfo.FieldType : null;
            Activate();
        }
        
        /// <summary>
        /// Entscheidet ob der zur Auswahl stehende Field-Type statisch/dynamisch und 
        /// beschreibbar/nur schreibbar sein soll.
        /// </summary>
        protected override void InitSelector(FieldSelector selector)
        {
            selector.MustBeStatic = true;
            selector.Writeable = true;
        }
        #endregion

        #region Arbeitmethoden

        /// <summary>
        /// Wertet das Token aus, reicht ggf. den Wert weiter.
        /// </summary>
        public override void Work(TokenSet ts)
        {
            if (fieldInfo == null)
                return;
            Token valueTok = ts[valueIP];
            // Only the value token controls the write; the trigger input is not read.
            if (valueTok.State != TokenState.NotSet)
            {
                try
                {
                    // A static field is written with a null target; a value of the wrong type
                    // throws ArgumentException and is only logged.
                    fieldInfo.SetValue(null, valueTok.Value);
                    // The trigger keeps the state of the value token.
                    triggerOP.UpdateToken(ControlTrigger.Instance, valueTok.State, ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (TargetInvocationException)
                {
                    triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
                catch (Exception ex)
                {
                    TraceWarning(444, "Schreiben des statischen Feldes fehlgeschlagen.", ex);
                }
            }
            else
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }

        #endregion Arbeitmethoden

        #region Implementierung NWrapperBase

        /// <summary>
        /// Typprovider für den zu schreibenden Wert.
        /// </summary>
        InPortSingleDataTypeProvider valueTypeProvider;

        /// <summary>
        /// Eingtang für den zu schreibenden Wert.
        /// </summary>
        InPort valueIP;

        /// <summary>
        /// Eingang für das Triggersignal
        /// </summary>
        InPort triggerIP;

        /// <summary>
        /// Ausgang für das Triggersignal
        /// </summary>
        OutPort triggerOP;

        protected override Image GetInteractionSymbol1()
        {
            return imgList.Images["Field_Static"];
        }

        protected override Image GetInteractionSymbol2()
        {
            return imgList.Images["Push"];
        }

        #endregion
    }
}
