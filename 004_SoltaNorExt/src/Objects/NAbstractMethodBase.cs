using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using SoltaNor.Core;

namespace SoltaNor.Ext.Objects {
    /// <summary>
    /// Abstrakte Basisklasse für Knoten, die Methodenaufrufe realisieren: Der
    /// Entwickler des Knotens muss nur noch definieren, mit
    /// welcher Methode die Reflection-Art des Knotens spezifiziert ist.
    /// </summary>
    public abstract class NAbstractMethodBase : NWrapperBase {
        /// <summary>
        /// Standardkonstruktor.
        /// </summary>
        protected NAbstractMethodBase() {
        }

        /// <summary>
        /// Konstruktor mit MethodeBase-Instanz als Parameter.
        /// </summary>
        /// <param name="methodBase">Methode für welche dieser Knoten
        /// erzeuget werden soll.
        /// </param>
        protected NAbstractMethodBase(MethodBase methodBase) {
            // Validation comes before assignment, so an invalid method throws and the node never
            // holds it.
            CheckMethodBase(methodBase);
            this.methodBase = methodBase;
            // Called here explicitly because Init, run from the base constructor, only creates the
            // fixed ports.
            InitPorts();
        }

        #region MethodBase-Verwaltung
        /// <summary>
        /// Überschreiben Sie die Methode <see cref="CheckMethodBase"/>, um die
        /// übergebene Methode auf Korrektheit zu prüfen.
        /// Ist die Methode fehlerhaft, sollte eine <see cref="ArgumentException"/>
        /// ausgelöst werden. Siehe auch <see cref="ClrTools.CheckMethod">ClrTools.CheckMethod</see>.
        /// </summary>
        protected abstract void CheckMethodBase(MethodBase mI);

        /// <summary>
        /// Setzt oder liefert die MethodBase-Instanz, hinter welcher dieser Knoten wrapt.
        /// </summary>
        public MethodBase MethodBase {
            get { return methodBase; }
            set {
                // Reassigning the same method is a no-op and keeps the existing ports and their
                // links.
                if (methodBase == value) {
                    return;
                }
                if (value != null) {
                    // Unlike the constructor, the setter only logs a failed check and still
                    // accepts the method.
                    try {
                        CheckMethodBase(value);
                    }
                    catch (ArgumentException e) {
                        TraceWarning(422, "Ungültige Methode ausgewählt.", e);
                    }
                }
                methodBase = value;
                // Every change rebuilds the parameter ports, so links to the old parameter ports
                // are removed with them.
                InitPorts();
            }
        }
        #endregion

        #region Methoden-Eigenschaften
        /// <summary>
        /// Liefert die Id des Rückgabe-OutPorts.
        /// </summary>
        protected abstract String ReturnOutPortId { get; }

        /// <summary>
        /// Liefert den Namen des Rückgabe-OutPorts.
        /// </summary>
        protected abstract String ReturnOutName { get; }

        /// <summary>
        /// Liefert den Rückgabetyp der Methode.
        /// </summary>
        protected abstract Type ReturnType { get; }

        /// <summary>
        /// Liefert, ob die Methode statisch ist.
        /// </summary>
        protected abstract bool IsMethodStatic { get; }
        #endregion

        #region AOT protected-Methoden / Ports
        /// <summary> Überschrieben zum Setzen spezifischer Ports.</summary>
        protected override void Init() {
            // The base step attaches the persistence extension and the work command before the
            // ports are created.
            base.Init();

            // Ein Triggereingang ...
            triggerIP = new InPort(this, "triggerIn") { IsMandatory = false };
            // Einzel-Typprovider für die instance-InPorts ...
            instanceTypeProvider = new InPortSingleDataTypeProvider();
            // einen Typbehälter für Metadaten für den Return-OutPort.
            returnTypeProvider = new OutPortDataTypeProvider();
            // Einen TriggerAusgang ...
            triggerOP = new OutPort(this, "triggerOut", typeof(ControlTrigger));
        }

        /// <summary>
        /// Überschrieben um die typspezifischen Ports zusammenzustellen.
        /// </summary>
        protected override void InitPorts() {
            // 1. Alte Ports entfernen ...
            foreach (InPort iP in inPortsByParam.Values) {
                // Only ports that belong to parameters are discarded; trigger, instance and return
                // ports persist and are updated in place.
                Children.Remove(iP);
            }
            foreach (OutPort oP in outPortsByParam.Values) {
                Children.Remove(oP);
            }
            inPortsByParam.Clear();
            outPortsByParam.Clear();

            // 2. Und neue Ports erzeugen ...
            if (methodBase != null) {
                // This is the 1-based position and is only used to name pure out parameters, e.g.
                // the second parameter gives "out_02".
                int posIndex = 0;
                //    Ports für Parameter:
                foreach (ParameterInfo pI in methodBase.GetParameters()) {
                    posIndex++;
                    // Ref parameters (by-ref, not marked out) get an in-port of the element type
                    // plus an out-port for the value written back.
                    if (pI.IsIn || !pI.IsOut) {
                        // ... nur den InPort erzeugen - nur falls der Parameter
                        // ein Ref-Parameter ist, auch einen sehen OutPort ...
                        Type cls = pI.ParameterType;
                        InPort ipPrm = new InPort(this, "in_" + pI.Name, cls.IsByRef ? cls.GetElementType() : cls);
                        inPortsByParam.Add(pI, ipPrm);
                        if (cls.IsByRef) {
                            OutPort opPrm = new OutPort(this, "out_" + pI.Name, cls.GetElementType());
                            outPortsByParam.Add(pI, opPrm);
                        }
                    }
                    else {
                        // Pure out parameters are named by position rather than by parameter name.
                        OutPort opPrm = new OutPort(this, "out_" +
                            posIndex.ToString("00"), pI.ParameterType.GetElementType());
                        outPortsByParam.Add(pI, opPrm);
                    }
                }
                //    Objektinstanz nur für nicht-statische Methoden ...
                if (!IsMethodStatic) {
                    // The instance port is reused across method changes so that an existing link
                    // to it survives.
                    if (instanceIP == null) {
                        instanceIP = new InPort(this, "instance", instanceTypeProvider);
                    }
                    // The provider restricts the instance input to the method's reflected type.
                    instanceTypeProvider.SupportedDataType = methodBase.ReflectedType;
                }
                else if (instanceIP != null) {
                    Children.Remove(instanceIP);
                    instanceIP = null;
                }

                Type retType = ReturnType;
                // Void methods and constructors without a ReturnType get no result port.
                if (retType != null && retType != typeof(void)) {
                    // Rückgabe-OutPort existiert nur falls Methode keine void-Methode ist ...
                    if (returnOP == null) {
                        returnOP = new OutPort(this, ReturnOutPortId, returnTypeProvider);
                    }
                    returnTypeProvider.SupportedDataType = retType;
                }
                else if (returnOP != null) {
                    Children.Remove(returnOP);
                    returnOP = null;
                }

                // mögliche Parallelisierung auf Synchron stellen ...
                if (methodBase.ReflectedType.IsSubclassOf(typeof(System.ComponentModel.Component))) {
                    // Component subclasses are switched to Synchron parallelizing. Non-component
                    // types leave the current setting unchanged.
                    Parallelizing = Parallelizing.Synchron;
                }
            }
            else { // falls keine Methode zugewiesen ist ...
                // ... InPort-Metadaten auf null setzen ...
                instanceTypeProvider.SupportedDataType = null;
                // .. und OutPort-Metadaten auf null setzen ...
                returnTypeProvider.SupportedDataType = null;
            }

            // neuen Knoten auf Knotenhöhe strecken.
            UpdatePortPositions();
            // Activating immediately recomputes with the new ports.
            Activate();
        }
        #endregion

        #region Aktivitäts-Behandlung
        /// <summary>
        /// Standard-Reaktions-Befehl.
        /// </summary>
        public override void OnDefaultCommand() {
            OnCommand("work");
        }

        /// <summary>
        /// Reaktion auf ein Befehls-Ereignis.
        /// </summary>
        /// <param name="command">Der ausgelösste Befehl.</param>
        public override void OnCommand(String command) {
            if ("work".Equals(command)) {
                Activate();
            }
        }

        /// <summary>
        /// Führt den Methoden-Aufruf aus, falls eine Methode definiert ist.
        /// </summary>
        /// <param name="ts">Auszuführende <see cref="TokenSet">TokenSet</see>e</param>
        public override void Work(TokenSet ts) {
            if (methodBase == null)
                return; // direkt abbrechen, falls nichts zu tun ist.

            // The trigger only fires the call, so its state must not lower the minimum state of
            // the data tokens.
            ts.ExcludeFromMinMaxCalculation(triggerIP.Name);
            // With one token only (for example just the trigger), there is no data to take a
            // minimum over, so the set counts as Valid.
            TokenState minTkState = ts.Count > 1
                ? ts.MinTokenState
                : TokenState.Valid;

            // TokenSet holen
            var prms = methodBase.GetParameters();
            Object[] invokeArgs = new object[prms.Length];
            Object instanceValue = null;
            // A not-set state is passed downstream as not-set instead of calling the method.
            if (minTkState > 0) {
                foreach(var prmInPortItem in inPortsByParam) {
                    var tk = ts[prmInPortItem.Value];
                    // Arguments are placed by parameter position; pure out parameters stay null in
                    // the array.
                    invokeArgs[prmInPortItem.Key.Position] = tk.GetValue<Object>(null);
                }
                if (instanceIP != null) {
                    instanceValue = ts[instanceIP].Value;
                    // An instance method without a target object is skipped silently; no output is
                    // updated.
                    if (instanceValue == null) {
                        return; // Wir können nichts machen ...
                    }
                }
            } else {
                // return
                if (returnOP != null)
                    returnOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                foreach(var oP in outPortsByParam.Values) {
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                return;
            }
            try {
                Object returnValue;
                var ctor = methodBase as ConstructorInfo;
                if (ctor != null) {
                    // Constructors take no target and return the new object as the result.
                    returnValue = ctor.Invoke(invokeArgs);
                } else {
                    returnValue = methodBase.Invoke(instanceValue, invokeArgs);
                }
                if (returnOP != null)
                    returnOP.UpdateToken(returnValue, minTkState,
                            ts.StreamOfSet, ts.IndexOfSet);

                // Reflection writes ref and out results back into invokeArgs, and these are
                // forwarded here.
                foreach(var prmOutPortItem in outPortsByParam) {
                    prmOutPortItem.Value.UpdateToken(
                            invokeArgs[prmOutPortItem.Key.Position],
                            minTkState, ts.StreamOfSet, ts.IndexOfSet);
                }

                // The trigger fires last, after all data outputs are updated.
                triggerOP.UpdateToken(ControlTrigger.Instance, minTkState,
                        ts.StreamOfSet, ts.IndexOfSet);
            } catch (TargetInvocationException) {
                // Mindestens eine Ausnahme wird als Stream beendet behandelt
                if (returnOP != null) {
                    returnOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
                foreach(var oP in outPortsByParam.Values) {
                    oP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
                }
                triggerOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            } catch (Exception e) {
                // Other failures, such as argument type mismatches, are only logged, and no output
                // is updated.
                TraceWarning(423, "Methodenaufruf fehlgeschlagen.", e);
                return;
            }
        }
        #endregion

        #region Visualisierung - Mehrzeilige, visuelle Beschreibung
        /// <summary>
        /// Liefert das Symbol welches das Interaktions-Symbol 1 repräsentiert.
        /// </summary>
        protected override Image GetInteractionSymbol1() {
            return imgList.Images["Method"];
        }

        /// <summary>
        /// Liefert das Symbol welches das Interaktions-Symbol 2 repräsentiert.
        /// </summary>
        protected override Image GetInteractionSymbol2() {
            return null;
        }

        /// <summary>
        /// Liefert die darzustellende erste Textzeile.
        /// </summary>
        protected override String GetTextLine1() {
            if (MethodBase == null)
                return "";

            return MethodBase.ReflectedType.Namespace;
        }

        /// <summary>
        /// Liefert die darzustellende zweite Textzeile.
        /// </summary>
        protected override String GetTextLine2() {
            if (MethodBase == null)
                return "";

            return MethodBase.ReflectedType.Name + "::" + MethodBase.Name;
        }
        #endregion

        #region Fields
        private MethodBase methodBase;
        private InPort triggerIP;
        private InPortSingleDataTypeProvider instanceTypeProvider;
        private InPort instanceIP;
        private OutPortDataTypeProvider returnTypeProvider;
        private OutPort returnOP;
        private OutPort triggerOP;
        private readonly Dictionary<ParameterInfo, InPort> inPortsByParam = new Dictionary<ParameterInfo, InPort>();
        private readonly Dictionary<ParameterInfo, OutPort> outPortsByParam = new Dictionary<ParameterInfo, OutPort>();
        #endregion
    }
}
