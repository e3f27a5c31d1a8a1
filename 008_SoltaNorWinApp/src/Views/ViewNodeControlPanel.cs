using System.Windows.Forms;

namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// View, die das Bedienfeld eines Knoten darstellt.
    /// </summary>
    class ViewNodeControlPanel : AbstractNodeView
    {
        /// <summary>Die ID des Panels.</summary>
        public const string ID = "View.NodeControlPanel";
        /// <summary>
        /// Die aktuell angezeigte Bedienfeld-Erweiterung.
        /// </summary>
        Ext.Visual.NodeControlPanelExtension lastCPE;


        /// <summary>
        /// Die ID des Panels.
        /// </summary>
        public override string ViewId
        {
            get { return ID; }
        }
        
        /// <summary>
        /// Erzeugt ein Objekt vom Typ ViewNodeControlPanel.
        /// </summary>
        /// <param name="core">Der GUI Core.</param>
        public ViewNodeControlPanel(GUICore core)
            : base(core, "View.NodeControlPanel", ViewPosition.Right)
        {
            this.Text = Properties.Resources.NodeControlPanel_Title;
            this.Icon = Properties.Resources.ico_NodeControlPanel;
            this.Width = 256;
            this.Height = 264;
        }

        #region Semi-Interface methods

        /// <summary>
        /// Sendet eine Nachricht an die View, daß sich der selektierte Knoten geändert hat.
        /// </summary>
        /// <param name="n">Der aktuell selektierte Knoten.</param>
        protected override void NotifyNodeSelect(SoltaNor.Core.INode n)
        {
            // Layout is suspended so removing one panel and adding the next produces a single
            // relayout.
            SuspendLayout();

            // The previous panel is detached and told it is hidden before any new one is shown,
            // even when the same node is selected again.
            if (lastCPE != null)
            {
                Controls.Remove(lastCPE.Control);
                lastCPE.OnHide();
                lastCPE = null;
            }

            // Only nodes carrying this extension get a panel; for any other node, or null, the
            // view stays empty.
            if (n != null && n.HasExtension("DNVisual:NodeControlPanel"))
            {
                var ext = (Ext.Visual.NodeControlPanelExtension)n.GetExtension("DNVisual:NodeControlPanel");
                lastCPE = ext;
            }

            if (lastCPE != null)
            {
                Controls.Add(lastCPE.Control);
                lastCPE.OnShow();
            }

            ResumeLayout(true);
        }

        #endregion
    }
}
