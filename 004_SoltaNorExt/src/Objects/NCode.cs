using System;
using System.Reflection;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Persistence;
using System.Windows.Forms;

namespace SoltaNor.Ext.Objects {
    /// <summary>
    /// Abstrakte Basisklasse für Knoten, die den Quelltext für eine Methode der
    /// Klasse ClrCodeEnv enthalten.
    /// </summary>
    public abstract class NCode:NAbstractMethodBase {
        /// <summary>
        /// Standard-Konstruktor
        /// </summary>
        protected NCode() { }

        #region Eigenschaften
        /// <summary>
        /// Coderumpf für die Methode.
        /// </summary>
        public String CodeSource {
            get { return fsCode; }
            set {
                // The early exit happens only for an unchanged source that compiled successfully,
                // so setting the same text again retries a failed compilation.
                if ((fsCode == value) && compiled) {
                    return;
                }
                compiled = false;
                fsCode = value;
                Update();
            }
        }

        /// <summary>
        /// Name der Methode.
        /// </summary>
        public String CodeName {
            get { return fsCodeName; }
            set {
                fsCodeName = value;
                // Only the label changes; the method is not recompiled.
                SaveRepaintCustomArea();
            }
        }

        /// <summary>
        /// Used to preload source without compiling; the next CodeSource assignment, even with the
        /// same text, compiles it.
        /// </summary>
        protected void SetCodeSourceWithoutCompilation(String codeSource) {
            fsCode = codeSource;
            compiled = false;
        }
        #endregion

        #region Visualisierung
        /// <summary>
        /// A single panel instance is shared by all code nodes and is rebound on each Show.
        /// </summary>
        private static CodeControlPanel ControlPanel {
            get {
                if (controlPanel == null) {
                    controlPanel = new CodeControlPanel();
                }
                return controlPanel;
            }
        }

        protected override void InitControlPanel(NodeControlPanelExtension ctrlPanelExt) {
            ctrlPanelExt.Control = ControlPanel;
            ctrlPanelExt.Show += ctrlPanelExt_Show;
            ctrlPanelExt.Hide += ctrlPanelExt_Hide;
        }

        private void ctrlPanelExt_Show(Object sender, EventArgs e) {
            // The panel is pointed at whichever node is currently showing it.
            ControlPanel.Node = this;
        }
        private void ctrlPanelExt_Hide(Object sender, EventArgs e) {
            // Unbinding on hide means the shared panel never edits a node that is no longer shown.
            ControlPanel.Node = null;
        }
        #endregion

        #region Kompilierung
        /// <summary>
        /// Initialisiert oder aktualisiert die Methode in der ClrCodeEnv-Klasse
        /// </summary>
        private void Update() {
            CodeCompilerResult result = Compile();
            // On failure the previous method and its ports are kept and compiled stays false; the
            // compiler's message is kept for the control panel to show.
            CompileError = result.ErrorMessage;
            if (result.IsSuccess) {
                compiled = true;
                MethodInfo = result.Method;
            }
        }

        /// <summary>
        /// Die Fehlermeldung der letzten Kompilierung, <c>null</c> nach Erfolg.
        /// </summary>
        public String CompileError { get; private set; }

        /// <summary>
        /// Prüft, ob es sich bei der übergebenen Methode um eine gültige
        /// <see cref="MethodInfo">MethodInfo</see> handelt.
        /// </summary>
        /// <param name="mI">zu prüfende MethodInfo</param>
        protected override void CheckMethodBase(MethodBase mI) {
            if (mI==null) {
                throw new ArgumentNullException("mI");
            }
            // Code nodes always call statically through a MethodInfo; constructors are rejected
            // here.
            if (!(mI is MethodInfo)) {
                throw new ArgumentException(
                     "Es wurde ein Konstruktor an Stelle einer Methode übergeben.",
                     "mI");
            }
            String errLog;
            if (!ClrTools.CheckMethod((MethodInfo)mI, true, out errLog)) {
                throw new ArgumentException(errLog, "mI");
            }
        }

        /// <summary>
        /// Kompiliert eine neue Version der auszuführenden Methode aus dem Code-Quelltext. <br/>
        /// Methode muss überschrieben werden ...
        /// </summary>
        protected abstract CodeCompilerResult Compile();
        #endregion

        #region Knotenverhalten
        /// <summary>
        /// Liefert den Namen der Programmiersprache, in der der Code dieses Knotens geschrieben ist.
        /// </summary>
        public abstract String CodeLanguage { get; }

        /// <summary>
        /// Liefert die Tatsache, dass es sich hierbei um einen Statischen Methodenaufruf
        /// handelt.
        /// </summary>
        protected override bool IsMethodStatic {
            // Compiled code is always invoked without an instance, so no instance port is ever
            // created.
            get { return true; }
        }

        /// <summary>
        /// Liefert <c>result</c> als Id für den Ausgabe-Port.
        /// </summary>
        protected override String ReturnOutPortId {
            get { return "result"; }
        }

        /// <summary>
        /// Liefert <c>Ergebnis</c> als Namen für den Ausgabe-Port.
        /// </summary>
        protected override String ReturnOutName {
            get { return "Ergebnis"; }
        }

        /// <summary>
        /// Liefert den Rückgabetyp als <see cref="Type">Rückgabetyp</see> aus der aktuellen
        /// <see cref="MethodInfo">MethodInfo</see>-Instanz.
        /// </summary>
        protected override Type ReturnType {
            get {
                if (MethodInfo == null)
                    return null;
                return MethodInfo.ReturnType;
            }
        }

        /// <summary>
        /// Speichert oder liefert die ausführung in <see cref="MethodInfo">MethodInfo</see>-Form.
        /// </summary>
        protected MethodInfo MethodInfo {
            // The cast holds because CheckMethodBase guards assignments, though the setter of
            // MethodBase only warns on a failed check.
            get { return (MethodInfo)MethodBase; }
            private set { MethodBase = value; }
        }
        #endregion

        #region Persistenz
        /// <summary>
        /// Speichert die Instanz in den übergebenen PropertyWrite.
        /// </summary>
        /// <param name="pw">PropertyWriter</param>
        public override void OnStore(IPropertyWriter pw) {
            base.OnStore(pw);
            pw.WriteProperty("codeName", CodeName);
            // An empty or null source is not written, and on restore the absence of the key skips
            // compilation.
            if (!String.IsNullOrEmpty(CodeSource))
                pw.WriteProperty("codeSource", CodeSource);
        }
        
        /// <summary>
        /// Lädt die Instanz aus dem übergebenen PropertyReader.
        /// </summary>
        /// <param name="pr">PropertyReader</param>
        public override void OnRestore(IPropertyReader pr) {
            // The base class restores ports first; the compiled method then replaces the parameter
            // ports.
            base.OnRestore(pr);// Ports wiederherstellen

            // A missing name falls back to "Work", the same as the field's initial value.
            CodeName = pr.ReadPropertyAsString("codeName", "Work");
            if (pr.ContainsProperty("codeSource"))
                CodeSource = pr.ReadPropertyAsString("codeSource", null);
        }
        #endregion

        #region Darstellung
        /// <summary>
        /// Liefert die darzustellende erste Textzeile.
        /// </summary>
        protected override String GetTextLine1() {
            return CodeLanguage;
        }

        /// <summary>
        /// Liefert die darzustellende zweite Textzeile.
        /// </summary>
        protected override String GetTextLine2() {
            return CodeName;
        }
        #endregion

        #region Fields
        private static CodeControlPanel controlPanel;
        private String fsCodeName = "Work";
        private String fsCode;
        private bool compiled;
        #endregion
    }
}
