using System;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// Infofenster für Knoten, Ports und Knotentypen.
    /// </summary>
    class ViewInfo : AbstractAppView
    {
        /// <summary>Die ID des Panels.</summary>
        public const string ID = "View.Info";

        Document doc;
        readonly NodeTypeInfoPanel ntip;
        readonly NodeInfoPanel nip;
        readonly InPortInfoPanel ipip;
        readonly OutPortInfoPanel opip;

        /// <summary>
        /// Die ID des Panels.
        /// </summary>
        public override string ViewId
        {
            get { return ID; }
        }
        
        /// <summary>
        /// Erzeugt ein Objekt vom Typ ViewInfo.
        /// </summary>
        /// <param name="core">Der GUI Core.</param>
        public ViewInfo(GUICore core)
            : base(core, "View.Info", ViewPosition.Right)
        {
            Text = Properties.Resources.Info_Title;
            Icon = Properties.Resources.ico_Info;
            Width = 256;
            Height = 264;

            // Node and port hover handlers belong to the current document, so they are moved
            // whenever the current document changes.
            core.CurrentDocument += core_CurrentDocument;
            
            // The node library view may not exist yet; then type hover info never appears in this
            // view.
            ViewNodeLibrary vnl = (ViewNodeLibrary)core.GetView(ViewNodeLibrary.ID);
            if(vnl != null)
                vnl.NodeTypeHover += ViewNodeLibrary_NodeTypeHover;

            Panel p = new Panel();
            p.BackColor = SystemColors.Window;
            p.ForeColor = SystemColors.WindowText;
            p.Dock = DockStyle.Fill;

            // All four panels are stacked Dock.Fill in one container and shown by toggling
            // Visible.
            p.SuspendLayout();
            
            ntip = new NodeTypeInfoPanel();
            ntip.Dock = DockStyle.Fill;
            ntip.Visible = false;
            p.Controls.Add(ntip);

            nip = new NodeInfoPanel();
            nip.Dock = DockStyle.Fill;
            nip.Visible = false;
            p.Controls.Add(nip);

            ipip = new InPortInfoPanel();
            ipip.Dock = DockStyle.Fill;
            ipip.Visible = false;
            p.Controls.Add(ipip);

            opip = new OutPortInfoPanel();
            opip.Dock = DockStyle.Fill;
            opip.Visible = false;
            p.Controls.Add(opip);

            p.ResumeLayout();

            Controls.Add(p);
        }

        /// <summary>
        /// Aktiviert Ereignishandler bei den neuen Dokument.
        /// </summary>
        /// <param name="sender">GUI.Core</param>
        /// <param name="e">Keine Ereignisargumente</param>
        private void core_CurrentDocument(object sender, EventArgs e)
        {
            if(doc != null)
            {
                // The old document's handlers are removed first, so a closed document neither
                // keeps this view alive nor updates it.
                doc.MouseNodeEnter -= new EventHandler<SoltaNor.Ext.Visual.EditorNodeEventArgs>(doc_MouseNodeEnter);
                doc.MouseNodeLeave -= new EventHandler<SoltaNor.Ext.Visual.EditorNodeEventArgs>(doc_MouseNodeLeave);
                doc.MousePortEnter -= new EventHandler<SoltaNor.Ext.Visual.EditorPortEventArgs>(doc_MousePortEnter);
                doc.MousePortLeave -= new EventHandler<SoltaNor.Ext.Visual.EditorPortEventArgs>(doc_MousePortLeave);
            }

            doc = core.CurrentDoc;

            if (doc != null)
            {
                doc.MouseNodeEnter += new EventHandler<SoltaNor.Ext.Visual.EditorNodeEventArgs>(doc_MouseNodeEnter);
                doc.MouseNodeLeave += new EventHandler<SoltaNor.Ext.Visual.EditorNodeEventArgs>(doc_MouseNodeLeave);
                doc.MousePortEnter += new EventHandler<SoltaNor.Ext.Visual.EditorPortEventArgs>(doc_MousePortEnter);
                doc.MousePortLeave += new EventHandler<SoltaNor.Ext.Visual.EditorPortEventArgs>(doc_MousePortLeave);
            }
        }

        /// <summary>
        /// Verlässt die Maus einen Anschluss, werden die Anschluss-Infos ausgeblendet.
        /// </summary>
        /// <param name="sender">Das Document.</param>
        /// <param name="e">Ereignis-Argumente</param>
        private void doc_MousePortLeave(object sender, SoltaNor.Ext.Visual.EditorPortEventArgs e)
        {
            // Both port panels are hidden, since the leave event does not say which was shown.
            ipip.Visible = false;
            opip.Visible = false;
        }

        /// <summary>
        /// Wenn die Maus über einen Anschluss geht,
        /// wird ein Infofenster angezeigt.
        /// </summary>
        /// <param name="sender">Das Document.</param>
        /// <param name="e">Ereignis-Argumente</param>
        private void doc_MousePortEnter(object sender, SoltaNor.Ext.Visual.EditorPortEventArgs e)
        {
            // Anything that is not an InPort is cast to OutPort; a third port kind would throw
            // here.
            if (e.Port is SoltaNor.Core.InPort)
            {
                ipip.ShowInPort((SoltaNor.Core.InPort)e.Port);
                ipip.Visible = true;
            }
            else
            {
                opip.ShowOutPort((SoltaNor.Core.OutPort)e.Port);
                opip.Visible = true;
            }
        }

        /// <summary>
        /// Verlässt die Maus einen Knoten, so wird der Nodenfokus einfach
        /// gelöscht.
        /// </summary>
        /// <param name="sender">Das Document.</param>
        /// <param name="e">Ereignis-Argumente</param>
        private void doc_MouseNodeLeave(object sender, SoltaNor.Ext.Visual.EditorNodeEventArgs e)
        {
            nip.Visible = false;
        }

        /// <summary>
        /// Wenn die Maus über einen Knoten geht,
        /// wird ein Infofenster angezeigt.
        /// </summary>
        /// <param name="sender">Das Document.</param>
        /// <param name="e">Ereignis-Argumente</param>
        private void doc_MouseNodeEnter(object sender, SoltaNor.Ext.Visual.EditorNodeEventArgs e)
        {
            nip.ShowNode(e.Node);
            nip.Visible = true;
        }

        /// <summary>
        /// Wenn der Knotentyp im Fenster der Knotenbibliothek wechselt, so wird
        /// das Infofenster aktualisiert.
        /// </summary>
        /// <param name="sender">Die Knotenbibliothek.</param>
        /// <param name="e">Typ des Knoten.</param>
        void ViewNodeLibrary_NodeTypeHover(object sender, NodeTypeHoverEventArgs e)
        {
            // A null type comes from the library on mouse leave or on a group row, and hides the
            // type panel.
            if(e.NodeType != null)
            {
                ntip.ShowNodeType(e.NodeType);
                ntip.Visible = true;
            }
            else
            {
                ntip.Visible = false;
            }
        }
    }
}
