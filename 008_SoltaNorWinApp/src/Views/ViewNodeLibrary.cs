/*
 * Shows the node types known to the runtime node factory as a tree grouped by group name, with a
 * toolbar that expands or collapses all groups at once. Leaf nodes carry their Type in Tag, and
 * that Tag drives three things: dragging a DefaultNodeFactory onto a document, the right-click
 * menu for showing, generating or editing help, and the NodeTypeHover event that ViewInfo listens
 * to. The tree is built fully expanded in CreateTreeView and collapsed when the view is shown.
 * Help generation writes an XML file through NodeHelpFileGenerator, either to a path the user
 * picks or to a path derived from the core, and in the latter case then opens the help view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.Views
{
    /// <summary>
    /// View mit Knotenliste.
    /// </summary>
    class ViewNodeLibrary : AbstractAppView
    {
        /// <summary>Die ID des Panels.</summary>
        public const string ID = "View.NodeLibrary";
        
        /// <summary>
        /// Built once in the constructor; the toolbar handlers and the Shown handler all act on
        /// this same instance.
        /// </summary>
        readonly TreeView treeView;

        /// <summary>
        /// Die ID des Panels.
        /// </summary>
        public override string ViewId
        {
            get { return ID; }
        }
        
        /// <summary>
        /// Wird ausgelöst, wenn die Maus über einem neuen Knotentyp schwebt.
        /// </summary>
        public event EventHandler<NodeTypeHoverEventArgs> NodeTypeHover;

        /// <summary>
        /// Erzeugt ein Objekt vom Typ ViewNodeLibrary.
        /// </summary>
        public ViewNodeLibrary(GUICore core)
            : base(core, "View.NodeLibrary", ViewPosition.Left)
        {
            Text = Properties.Resources.NodeLibrary_Title;
            Icon = Properties.Resources.ico_NodeLib;

            // The tree is added before the toolbar; with the toolbar docked Top and the tree
            // docked Fill, this order lets the toolbar claim the top edge and the tree take the
            // remaining area.
            treeView = CreateTreeView();

            Controls.Add(treeView);
            Controls.Add(CreateToolStrip());

            // Collapsing waits for Shown because CreateTreeView ends with ExpandAll.
            Shown += ViewNodeLibrary_Shown;
        }

        /// <summary>
        /// Klappt den TreeView zu, wenn das Fenster zum ersten Mal geöffnet wird.
        /// </summary>
        /// <param name="sender">Dieses Fenster.</param>
        /// <param name="e">Keine Ereignisargumente</param>
        void ViewNodeLibrary_Shown(object sender, EventArgs e)
        {
            // Undoes the ExpandAll at the end of CreateTreeView, so groups first appear collapsed.
            treeView.CollapseAll();
        }
        
        /// <summary>
        /// Erzeugt die Button-Leiste, die über dem TreeView angezeigt wird. 
        /// </summary>
        /// <returns>Die neue Button-Leiste.</returns>
        ToolStrip CreateToolStrip()
        {
            ToolStrip ts = new ToolStrip();
            ts.GripStyle = ToolStripGripStyle.Hidden;
            ts.Dock = DockStyle.Top;
            
            ToolStripButton tsb = new ToolStripButton();
            tsb.Image = Properties.Resources.img_Collapsed;
            tsb.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsb.Click += new EventHandler(tsbCollapsed_Click);
            
            ts.Items.Add(tsb);
            
            tsb = new ToolStripButton();
            tsb.Image = Properties.Resources.img_Expanded;
            tsb.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsb.Click += new EventHandler(tsbExpanded_Click);
            
            ts.Items.Add(tsb);

            return ts;
        }

        /// <summary>
        /// Erstellt den TreeView.
        /// </summary>
        /// <returns>Neuer TreeView.</returns>
        TreeView CreateTreeView()
        {
            TreeView stv = new TreeView();
            
            // ImageList erstellen.
            ImageList iml = new ImageList();
            iml.TransparentColor = System.Drawing.Color.Magenta;
            iml.ImageSize = new System.Drawing.Size(16, 16);
            iml.ColorDepth = ColorDepth.Depth32Bit;

            // The order fixes the image indices used by the TreeNode constructors below: 0 closed
            // folder, 1 open folder, 2 node type.
            iml.Images.Add(Properties.Resources.img_Folder_closed);
            iml.Images.Add(Properties.Resources.img_Folder_open);
            iml.Images.Add(Properties.Resources.ico_DNModul);

            stv.ImageList = iml;

            // Knoten laden.
			var groups = core.Runtime.NodeFactory.NodeIDsByGroup;

			// Group names are copied out and sorted, so groups appear alphabetically whatever
			// order the dictionary enumerates them in; the types inside a group keep the factory's
			// order.
			List<String> gnl = new List<string>();
            foreach (KeyValuePair<string, List<Type>> gp in groups)
                gnl.Add(gp.Key);
            gnl.Sort();

            foreach (String group in gnl)
            {
                var nodes = groups[group];

                List<TreeNode> tvs = new List<TreeNode>();
                foreach (Type t in nodes)
                {
                    // Without a NodeInfoAttribute the caption falls back to the full type name,
                    // otherwise the attribute's Caption is shown.
                    NodeInfoAttribute nia = NodeInfoAttribute.FromNode(t);

                    TreeNode tv;
                    if (nia == null)
                        tv = new TreeNode(t.FullName, 2, 2);
                    else
                        tv = new TreeNode(nia.Caption, 2, 2);

                    // Only leaves get a Type in Tag; group nodes keep a null Tag, which is how
                    // drag, hover and the context menu tell the two apart.
                    tv.Tag = t;
                    tvs.Add(tv);
                }

                // The group node shows image 0 when unselected and 1 when selected, and holds the
                // leaves built above as children.
                stv.Nodes.Add(new TreeNode(group, 0, 1, tvs.ToArray()));
            }
            stv.Dock = DockStyle.Fill;
            stv.ItemDrag += (sender, e) =>
            {
                TreeView sender_stv = sender as TreeView;
                TreeNode node = (TreeNode)e.Item;
                if(node != null && node.Tag is Type)
                {
					// A leaf's type is wrapped in a DefaultNodeFactory bound to the runtime node
					// factory and handed to DragAndDropHelper as a move drag; group nodes fail the
					// Tag check and start no drag.
					var nodeFactory = new Ext.Visual.DefaultNodeFactory((Type)node.Tag, this.core.Runtime.NodeFactory);
                    sender_stv.DoDragDrop(DragAndDropHelper.StartDragAndDrop(nodeFactory), DragDropEffects.Move);
                }
            };
            
            stv.MouseClick += (sender, e) =>
            {
                // Only a right click opens the context menu; other buttons leave selection
                // handling to the TreeView.
                if (e.Button == MouseButtons.Right)
                {
                    ShowNodeContextMenu((TreeView)sender, e.Location);
                }
            };
            
            stv.NodeMouseHover += (sender, e) =>
            {
                // Hovering a group node sends null, because its Tag is not a Type; ViewInfo then
                // hides its node type panel.
                if (this.NodeTypeHover != null)
                    this.NodeTypeHover(this, new NodeTypeHoverEventArgs(e.Node != null ? e.Node.Tag as System.Type : null));
            };

            stv.MouseLeave += (e, ex) =>
                {
                    // Leaving the tree clears the hover, so listeners can hide node type info
                    // shown earlier.
                    if (this.NodeTypeHover != null)
                        this.NodeTypeHover(this, new NodeTypeHoverEventArgs(null));
                };

            stv.ExpandAll();
            
            return stv;
        }

        /// <summary>
        /// Erzeugt und zeigt das Contextmenu an.
        /// </summary>
        /// <param name="stv">Aktiver TreeView.</param>
        /// <param name="clickLocation">Die Position des Mausklicks.</param>
        void ShowNodeContextMenu(TreeView stv, Point clickLocation)
        {
            // MouseClick supplies the point in tree client coordinates, as GetNodeAt expects; a
            // click on empty space returns null and shows nothing.
            TreeNode tn = stv.GetNodeAt(clickLocation);

            if(tn == null)
                return;

            // Group nodes fail this check, so only node types get a menu.
            if(tn.Tag is Type)
            {
                // A new menu is built on every right click; each handler captures tn, so the items
                // act on the type that was clicked.
                ContextMenuStrip cm = new ContextMenuStrip();
                ToolStripMenuItem mi = new ToolStripMenuItem(Properties.Resources.ViewNodeLib_Help,
                                                             Properties.Resources.img_Help);
                mi.Click += (e, ex) =>
                    {
                        // The cast expects the help view to be registered with the core; it is
                        // docked into the main dock panel only when not already visible.
                        ViewHelp vh = (ViewHelp)core.GetView(ViewHelp.ID);
                        vh.HelpView.ShowNodeHelp((Type)tn.Tag);
                        if (!vh.Visible)
                            vh.Show(core.MainForm.DockPanel);
                    };
                cm.Items.Add(mi);

                mi = new ToolStripMenuItem(Properties.Resources.ViewNodeLib_GenerateHelpFile);
                mi.Click += (e, ex) =>
                    {
                        this.GenerateHelpFile((Type)tn.Tag);
                    };
                cm.Items.Add(mi);

                mi = new ToolStripMenuItem(Properties.Resources.ViewNodeLib_EditHelpFile);
                mi.Click += (e, ex) =>
                    {
                        // A new NodeTypeInfoForm is created per click to edit the help for this
                        // type.
                        NodeTypeInfoForm form = new NodeTypeInfoForm(this.core);
                        form.ShowFor((Type)tn.Tag);
                    };
                cm.Items.Add(mi);
                
                cm.Show(stv, clickLocation);
            }
        }
        
        /// <summary>
        /// Erstellt eine Dokumentation.
        /// </summary>
        /// <param name="nodeType">Knotentyp</param>
        void GenerateHelpFile(Type nodeType)
        {
            // Yes writes to the path derived from the core, No asks for a file name, and Cancel
            // matches neither branch, so nothing is written.
            DialogResult dr = MessageBox.Show(Properties.Resources.ViewNodeLib_HelpFileGeneration_MsgBox,
                                Properties.Resources.ViewNodeLib_GenerateHelpFile,
                                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

            // Created before the branches because both writing paths use it.
            NodeHelpFileGenerator nhfg = new NodeHelpFileGenerator(nodeType);

            if (dr == DialogResult.No)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = Properties.Resources.ViewNodeLib_GenerateHelpFile;
                dlg.Filter = Properties.Resources.ViewNodeLib_HelpFileFilter;
                dlg.OverwritePrompt = true;
                // The suggested name is the full type name plus .xml, e.g. type A.B.C gives
                // A.B.C.xml; an existing file triggers the dialog's overwrite prompt.
                dlg.FileName = nodeType.FullName + ".xml";

                DialogResult dr2 = dlg.ShowDialog();

                if (dr2 == DialogResult.OK)
                {
                    nhfg.WriteFile(dlg.FileName);
                }
            }
            else if (dr == DialogResult.Yes)
            {
                // A null path means no help location could be derived; an error box is shown and
                // nothing is written or opened.
                string filePath = nhfg.GenerateHelpFilePath(core);

                if(filePath == null)
                {
                    MessageBox.Show(Properties.Resources.ViewNodeLib_HelpPathNotFound, Properties.Resources.ViewNodeLib_HelpFileWriteError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // An existing file is replaced only after OK; on Cancel nothing is written, yet
                // the help view below still opens for this type.
                if (File.Exists(filePath))
                {
                    var odr = MessageBox.Show(Properties.Resources.ViewNodeLib_HelpFileGeneration_Overwrite1 + filePath + Properties.Resources.ViewNodeLib_HelpFileGeneration_Overwrite2, Properties.Resources.ViewNodeLib_GenerateHelpFile, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
					if(odr == DialogResult.OK)
						nhfg.WriteFile(filePath);
                }
                else
                {
                    nhfg.WriteFile(filePath);
                }

                // After writing, the help for the type is shown, with the view docked only if it
                // is not visible yet.
                ViewHelp vh = (ViewHelp)core.GetView(ViewHelp.ID);
                vh.HelpView.ShowNodeHelp(nodeType);
                if (!vh.Visible)
                    vh.Show(core.MainForm.DockPanel);
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn auf den 'collapsed'-Button in der Menüleiste gedrückt wird.
        /// </summary>
        /// <param name="sender">Der Button.</param>
        /// <param name="e">Keine Ereignisargumente.</param>
        private void tsbCollapsed_Click(object sender, EventArgs e)
        {
            // Handler of the first toolbar button; it expands every group.
            treeView.ExpandAll();
        }

        /// <summary>
        /// Wird ausgelöst, wenn auf den 'Expanded'-Button in der Menüleiste gedrückt wird.
        /// </summary>
        /// <param name="sender">Der Button.</param>
        /// <param name="e">Keine Ereignisargumente.</param>
        private void tsbExpanded_Click(object sender, EventArgs e)
        {
            // Handler of the second toolbar button; it collapses every group.
            treeView.CollapseAll();
        }
    }

    /// <summary>
    /// Ereignisargumente für den NodeTypeHover-Event in der Knotenbibliothek.
    /// </summary>
    class NodeTypeHoverEventArgs : EventArgs
    {
        /// <summary>
        /// Der Typ des Knoten.
        /// </summary>
        private readonly System.Type nodeType;

        /// <summary>
        /// Erzeugt ein neues Objekt vom Typ NodeTypeHoverEventArgs.
        /// </summary>
        /// <param name="nodeType">Der Typ des gerade angezeigten Knoten.</param>
        public NodeTypeHoverEventArgs(System.Type nodeType)
        {
            // Null means no node type is under the mouse, either over a group node or after the
            // mouse left the tree.
            this.nodeType = nodeType;
        }

        /// <summary>
        /// Gibt den Typ des Knoten zurück.
        /// </summary>
        public System.Type NodeType
        {
            get { return this.nodeType; }
        }
    }
}
