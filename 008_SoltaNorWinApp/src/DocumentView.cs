/*
 * Dockable window that is created by a Document and shows that document's editor control across
 * its whole client area. It keeps a reference back to the document and uses the project icon.
 * Apart from that, it only sets the size and name that the designer code applies.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Ext.Visual;
using WeifenLuo.WinFormsUI.Docking;
using SoltaNor.Core;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    internal class DocumentView : DockContent
    {
        private readonly Document doc;
        private System.ComponentModel.IContainer components;

        public DocumentView(Document doc)
        {
            this.doc = doc;
            InitializeComponent();

            Icon = Resources.ico_DNProject;

            // The Document constructor creates the editor before this view, so EditorControl is
            // already set when this line runs.
            Document.EditorControl.Dock = DockStyle.Fill;
            Controls.Add(Document.EditorControl);
        }

        #region Öffentliche Eigenschaften

        public Document Document
        {
            get { return doc; }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        #region Komponentendesigner-generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DocumentView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 372);
            this.Name = "DocumentView";
            this.Text = "DocumentView";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
