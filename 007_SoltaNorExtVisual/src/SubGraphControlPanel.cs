/*
 * Provides a panel for one sub-graph node. The user picks a .dyn file and loads it into the node
 * by setting its SubGraphFile, clears it by setting null, or asks the node's graph document to
 * show the loaded sub-graph. After each load or clear the panel repaints the editor, if it can
 * reach one through the node's visual extension. It then refreshes its buttons and info fields
 * from whether the node's SubGraph is non-null. The graph document is looked up again on every use
 * rather than kept in a field.
 */
using System;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;

namespace SoltaNor.Ext.Visual {
    public class SubGraphControlPanel : UserControl {
        private readonly NSubGraph subGraphNode;
        private System.ComponentModel.IContainer components;
        private TextBox txtFile;
        private Button btnBrowse;
        private Button btnClear;
        private Button btnLoad;
        private OpenFileDialog ofd;
        private Label lblName;
        private TextBox txtDescr;
        private Button btnOpen;
        private Label lblId;

        /// <summary>
        /// A null node throws ArgumentNullException. InitializeComponent must run before the file
        /// box and dialog are filled, since those controls are created there. The node must already
        /// belong to a graph, because the initial directory is read from that graph's runtime
        /// configuration.
        /// </summary>
        public SubGraphControlPanel(NSubGraph subGraphNode) {
            if (subGraphNode==null) { 
                throw new ArgumentNullException("subGraphNode");
            }
            this.subGraphNode = subGraphNode;
            InitializeComponent();
            txtFile.Text = subGraphNode.SubGraphFile;
            ofd.InitialDirectory = subGraphNode.Graph.Runtime.Configuration.SubGraphLibraryPath;
            UpdateGUI();
        }

        /// <summary>
        /// Null when the node lacks the DNVisual:VisualNode extension; otherwise the document is
        /// reached through the node visualization and its graph visualization.
        /// </summary>
        private IGraphDocument Doc {
            get {
                if(subGraphNode.HasExtension("DNVisual:VisualNode")) {
                    NodeVisualization vis = (NodeVisualization)subGraphNode.GetExtension("DNVisual:VisualNode");
                    return vis.GraphVisualization.GraphDocument;
                }
                return null;
            }
        }

        /// <summary>
        /// Load is enabled only while nothing is loaded, Clear and Open only while a sub-graph is
        /// loaded; with none loaded, the id, name and description are blanked.
        /// </summary>
        private void UpdateGUI() {
            bool isLoaded = (subGraphNode.SubGraph != null);

            btnLoad.Enabled = !isLoaded;
            btnClear.Enabled = isLoaded;

            if(isLoaded) {
                IGraph el_sg = subGraphNode.SubGraph;
                lblId.Text = el_sg.Id.ToString();
                lblName.Text = el_sg.Name;
                txtDescr.Text = el_sg.Description;
            } else {
                lblId.Text = "";
                lblName.Text = "";
                txtDescr.Text = "";
            }
            btnOpen.Enabled = isLoaded;
        }

        /// <summary>
        /// load the sg filename
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLoad_Click(object sender, EventArgs e) {
            // Assigning the typed path to SubGraphFile is the load step; UpdateGUI afterwards
            // reads SubGraph to decide which buttons to enable.
            subGraphNode.SubGraphFile = txtFile.Text;

            // When the node is visualized, its ports are rearranged before the repaint, so the
            // drawing reflects the newly loaded sub-graph.
            if(subGraphNode.HasExtension("DNVisual:VisualNode")) {
                NodeVisualization vis = (NodeVisualization)subGraphNode.GetExtension("DNVisual:VisualNode");
                vis.ArrangePorts();
            }
            Repaint();
            UpdateGUI();
        }

        /// <summary>
        /// clears the sg
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClear_Click(object sender, EventArgs e) {
            // Clearing passes null as the file; the panel then reads SubGraph again to set its
            // buttons and fields.
            subGraphNode.SubGraphFile = null;
            Repaint();
            UpdateGUI();
        }

        /// <summary>
        /// repaints editor
        /// </summary>
        private void Repaint() {
            // Repaints only when the owning graph has the DNVisual:VisualGraph extension and a
            // document, editor and painter all exist; otherwise it silently does nothing.
            if(subGraphNode.Graph.HasExtension("DNVisual:VisualGraph")) {
                IGraphDocument doc = Doc;
                if(doc != null && doc.Editor != null && doc.Editor.Painter!=null) {
                    doc.Editor.Painter.Paint(false);
                }
            }
        }

        /// <summary>
        /// shows openfiledialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowse_Click(object sender, EventArgs e) {
            // The chosen path only fills the text box, and loading waits for the Load button;
            // cancelling leaves the text unchanged.
            DialogResult result = ofd.ShowDialog();
            if(result == DialogResult.OK) {
                txtFile.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// opens the loaded graph in new editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, EventArgs e) {
            // Without a document nothing happens; otherwise the document is asked, through
            // SubGraphEventArgs, to show this node's sub-graph.
            IGraphDocument doc = Doc;
            if(doc != null) {
                SubGraphEventArgs sgea = new SubGraphEventArgs(subGraphNode);
                doc.OnShowSubGraph(sgea);
            }
        }

        #region Dispose-Methode ueberschreiben
        /// Clean up any resources being used.
        protected override void Dispose(bool disposing) {
            // Only the designer component container is disposed here; the base class disposes the
            // child controls.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Vom Komponenten-Designer generierter Code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            lblName = new Label();
            txtDescr = new TextBox();
            txtFile = new TextBox();
            btnBrowse = new Button();
            btnClear = new Button();
            btnLoad = new Button();
            ofd = new OpenFileDialog();
            btnOpen = new Button();
            lblId = new Label();
            Label lblFile = new Label();
            GroupBox groupGraphInfo = new GroupBox();
            Label lblDescrCaption = new Label();
            Label lblNameCaption = new Label();
            Label lblIdCaption = new Label();
            groupGraphInfo.SuspendLayout();
            SuspendLayout();
            // 
            // lblFile
            // 
            lblFile.Location = new System.Drawing.Point(9, 6);
            lblFile.Name = "lblFile";
            lblFile.Size = new System.Drawing.Size(54, 13);
            lblFile.TabIndex = 0;
            lblFile.Text = "Sub-Graph:";
            // 
            // groupGraphInfo
            // 
            groupGraphInfo.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            groupGraphInfo.Controls.Add(lblId);
            groupGraphInfo.Controls.Add(lblIdCaption);
            groupGraphInfo.Controls.Add(lblName);
            groupGraphInfo.Controls.Add(txtDescr);
            groupGraphInfo.Controls.Add(lblDescrCaption);
            groupGraphInfo.Controls.Add(lblNameCaption);
            groupGraphInfo.Location = new System.Drawing.Point(9, 77);
            groupGraphInfo.Name = "groupGraphInfo";
            groupGraphInfo.Size = new System.Drawing.Size(234, 160);
            groupGraphInfo.TabIndex = 5;
            groupGraphInfo.TabStop = false;
            groupGraphInfo.Text = "Graph-Info";
            // 
            // lblName
            // 
            lblName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            lblName.Location = new System.Drawing.Point(55, 36);
            lblName.Name = "lblName";
            lblName.Size = new System.Drawing.Size(172, 15);
            lblName.TabIndex = 4;
            // 
            // txtDescr
            // 
            txtDescr.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            txtDescr.BackColor = System.Drawing.SystemColors.Control;
            txtDescr.BorderStyle = BorderStyle.None;
            txtDescr.Location = new System.Drawing.Point(9, 70);
            txtDescr.Multiline = true;
            txtDescr.Name = "txtDescr";
            txtDescr.ReadOnly = true;
            txtDescr.ScrollBars = ScrollBars.Vertical;
            txtDescr.Size = new System.Drawing.Size(218, 80);
            txtDescr.TabIndex = 3;
            // 
            // lblDescrCaption
            // 
            lblDescrCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblDescrCaption.Location = new System.Drawing.Point(6, 54);
            lblDescrCaption.Name = "lblDescrCaption";
            lblDescrCaption.Size = new System.Drawing.Size(88, 13);
            lblDescrCaption.TabIndex = 2;
            lblDescrCaption.Text = "Beschreibung:";
            // 
            // lblNameCaption
            // 
            lblNameCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblNameCaption.Location = new System.Drawing.Point(6, 36);
            lblNameCaption.Name = "lblNameCaption";
            lblNameCaption.Size = new System.Drawing.Size(43, 13);
            lblNameCaption.TabIndex = 1;
            lblNameCaption.Text = "Name:";
            // 
            // txtFile
            // 
            txtFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            txtFile.Location = new System.Drawing.Point(9, 22);
            txtFile.Margin = new Padding(3, 3, 1, 3);
            txtFile.Name = "txtFile";
            txtFile.Size = new System.Drawing.Size(203, 20);
            txtFile.TabIndex = 1;
            // 
            // btnBrowse
            // 
            btnBrowse.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            btnBrowse.Image = global::SoltaNor.Ext.Visual.Properties.Resources.img_Open;
            btnBrowse.Location = new System.Drawing.Point(214, 20);
            btnBrowse.Margin = new Padding(1, 3, 3, 3);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new System.Drawing.Size(29, 23);
            btnBrowse.TabIndex = 2;
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            // 
            // btnClear
            // 
            btnClear.Enabled = false;
            btnClear.Location = new System.Drawing.Point(90, 47);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(75, 23);
            btnClear.TabIndex = 3;
            btnClear.Text = "&Entladen";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += new EventHandler(btnClear_Click);
            // 
            // btnLoad
            // 
            btnLoad.Location = new System.Drawing.Point(9, 47);
            btnLoad.Name = "btnLoad";
            btnLoad.Size = new System.Drawing.Size(75, 23);
            btnLoad.TabIndex = 4;
            btnLoad.Text = "&Laden";
            btnLoad.UseVisualStyleBackColor = true;
            btnLoad.Click += new EventHandler(btnLoad_Click);
            // 
            // ofd
            // 
            ofd.Filter = "SoltaNor Graph (*.dyn)|*.dyn";
            ofd.Title = "Sub-Graph öffnen...";
            // 
            // btnOpen
            // 
            btnOpen.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            btnOpen.Enabled = false;
            btnOpen.Location = new System.Drawing.Point(9, 243);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new System.Drawing.Size(75, 23);
            btnOpen.TabIndex = 6;
            btnOpen.Text = "Ö&ffnen";
            btnOpen.UseVisualStyleBackColor = true;
            btnOpen.Click += new EventHandler(btnOpen_Click);
            // 
            // lblIdCaption
            // 
            lblIdCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblIdCaption.Location = new System.Drawing.Point(6, 18);
            lblIdCaption.Name = "lblIdCaption";
            lblIdCaption.Size = new System.Drawing.Size(24, 13);
            lblIdCaption.TabIndex = 5;
            lblIdCaption.Text = "ID:";
            // 
            // lblId
            // 
            lblId.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            lblId.Location = new System.Drawing.Point(55, 18);
            lblId.Name = "lblId";
            lblId.Size = new System.Drawing.Size(172, 15);
            lblId.TabIndex = 6;
            // 
            // SubGraphControlPanel
            // 
            Controls.Add(btnOpen);
            Controls.Add(groupGraphInfo);
            Controls.Add(btnLoad);
            Controls.Add(btnClear);
            Controls.Add(btnBrowse);
            Controls.Add(txtFile);
            Controls.Add(lblFile);
            MinimumSize = new System.Drawing.Size(174, 231);
            Name = "SubGraphControlPanel";
            Padding = new Padding(6);
            Size = new System.Drawing.Size(252, 272);
            groupGraphInfo.ResumeLayout(false);
            groupGraphInfo.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion        
    }
}
