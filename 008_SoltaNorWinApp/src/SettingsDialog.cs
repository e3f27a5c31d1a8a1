/*
 * Shows a settings window with a tree on the left and a property grid on the right. The
 * constructor builds two top-level nodes from the given GUICore: a runtime node with
 * configuration, message bus and thread manager children, and a paint settings node. Each node
 * stores a wrapper object in its Tag, and selecting a node hands that Tag to the grid for viewing
 * and editing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.WinApp.PropertyWrapper;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    internal class SettingsDialog : Form
    {
        private GUICore core;

        private IContainer components;
        private TreeView treeView;
        private PropertyGrid propertyGrid;
        private Button btnClose;

        public SettingsDialog(GUICore core)
        {
            this.core = core;

            InitializeComponent();

            // InitializeComponent must run first, because it creates the tree view these nodes are
            // added to.
            this.treeView.Nodes.Add(CreateRuntimeNode(core));
            this.treeView.Nodes.Add(new TreeNode(Resources.SettingsForm_Node_PaintSettings)
                                        {
                                            Tag = new PSWrapper(core.PaintSettings)
                                        });
        }

        #region nodesbuilder

        /// <summary>
        /// Builds the runtime branch. The root wraps core.Runtime and each of its three children
        /// wraps one sub-object of that runtime, so core.Runtime must be non-null when the dialog
        /// is built.
        /// </summary>
        private static TreeNode CreateRuntimeNode(GUICore core)
        {
            TreeNode rootNode;
            TreeNode childNode;

            // Runtime
            rootNode = new TreeNode(Resources.SettingsForm_Node_Runtime);
            rootNode.Tag = new RuntimeWrapper(core.Runtime);

            // Config
            childNode = new TreeNode(Resources.SettingsForm_Node_Config);
            childNode.Tag = new ConfigurationWrapper(core.Runtime.Configuration);
            rootNode.Nodes.Add(childNode);

            // MsgBus
            childNode = new TreeNode(Resources.SettingsForm_Node_MsgBus);
            childNode.Tag = new MsgBusWrapper(core.Runtime.MsgBus);
            rootNode.Nodes.Add(childNode);

            // ThreadManager
            childNode = new TreeNode(Resources.SettingsForm_Node_ThreadManager);
            childNode.Tag = new ThreadManagerWrapper(core.Runtime.ThreadManager);
            rootNode.Nodes.Add(childNode);

            return rootNode;
        }

        #endregion

        #region events

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = e.Node;
            // Every node built here carries a Tag. An untagged node clears the grid instead of
            // leaving the previous object on show.
            if (node.Tag != null)
            {
                this.propertyGrid.SelectedObject = node.Tag;
            }
            else
            {
                this.propertyGrid.SelectedObject = null;
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region designer

        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it has been set and when called with disposing true
            // rather than from a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeView = new TreeView();
            this.propertyGrid = new PropertyGrid();
            this.btnClose = new Button();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.treeView.HideSelection = false;
            this.treeView.Location = new Point(12, 12);
            this.treeView.Name = "treeView";
            this.treeView.Size = new Size(175, 345);
            this.treeView.TabIndex = 0;
            this.treeView.AfterSelect += new TreeViewEventHandler(this.treeView_AfterSelect);
            // 
            // propertyGrid
            // 
            this.propertyGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.propertyGrid.Location = new Point(193, 12);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new Size(338, 345);
            this.propertyGrid.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.Location = new Point(456, 363);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "S&chließen";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // SettingsDialog
            // 
            this.ClientSize = new Size(543, 398);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.treeView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.SizeGripStyle = SizeGripStyle.Show;
            this.Text = "Einstellungen";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
