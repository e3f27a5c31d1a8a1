/*
 * Default editor tool. A left press with no modifier keys selects the node under the pointer for
 * dragging or starts a new connection from a port. A right click opens the node or port menu, Ctrl
 * with a left click on an output port opens the member menu, and a double click runs a node's
 * default command. Mouse down records the pointer position and the node's position in fields that
 * mouse move uses, so each drag step is measured from the press, not from the previous move.
 */
using SoltaNor.Ext.Visual;
using SoltaNor.Core;
using SoltaNor.WinApp.Properties;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.WinApp.Tools
{
    /// <summary>
    /// Strumento base. Deve essere presente all'interno di qualunque istanza di IGraphDocument.
    /// </summary>
    public class ToolDefault : AbstractTool
    {
        public override string Caption
        {
            get { return Resources.ToolDefault_Caption; }
        }

        public override string Description
        {            
            get { return Resources.ToolDefault_Description; }
        }

        public override Image Icon
        {
            get { return Resources.img_ToolDefault_Icon; }
        }

        /// <summary>
        /// Returns a new tool, so each instance keeps its own drag state.
        /// </summary>
        public override IEditorTool GetNewInstance()
        {
            return new ToolDefault();
        }

        /// <summary>
        /// Pointer position, in workspace units, at the last mouse down.
        /// </summary>
        private float lastMouseX = 0;
        private float lastMouseY = 0;

        /// <summary>
        /// Position of the pressed node at the last mouse down; it is only updated when the press
        /// hit a node.
        /// </summary>
        private float lastPosX = 0;
        private float lastPosY = 0;

        protected override void GraphDocument_MouseDown(object sender, EditorMouseEventArgs e)
        {            
            lastMouseX = e.WorkspaceX;
            lastMouseY = e.WorkspaceY;

            // Selection follows every press, so a press on empty space passes null to
            // SelectedNode.
            doc.SelectedNode = e.Node;

            if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == 0)
            {                
                if (e.Node != null)
                {
                    NodeVisualization nv = NodeVisualization.GetFrom(e.Node);
                    lastPosX = nv.PosX;
                    lastPosY = nv.PosY;
                }
                else if (e.Port is IPort)
                {
                    // A press on a port, with no node under the pointer, starts a connection;
                    // mouse move and mouse up carry it on and end it.
                    doc.BeginConnectingProcess((IPort)e.Port);
                }
            }
        }

        protected override void GraphDocument_MouseMove(object sender, EditorMouseEventArgs e)
        {            
            float wx = e.WorkspaceX;
            float wy = e.WorkspaceY;

            // The offsets are measured from the press point. Example: a press at (10, 10) on a
            // node at (100, 50), with the pointer now at (25, 4), gives the node the position
            // (115, 44).
            float deltaX = wx - lastMouseX;
            float deltaY = wy - lastMouseY;

            if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == 0)
            {
                if (doc.SelectedNode != null)
                {
                    NodeVisualization nv = NodeVisualization.GetFrom(doc.SelectedNode);

                    if (nv.IsMoveable)
                    {
                        float newX = lastPosX + deltaX;
                        float newY = lastPosY + deltaY;
                        // The node moves only if its visualization accepts the new position; after
                        // the move the view is resized and then repainted.
                        if (nv.CheckForNewPosition(newX, newY))
                        {
                            nv.PosX = newX;
                            nv.PosY = newY;
                            doc.Editor.ResizeView();
                            doc.Editor.Painter.Paint(true);
                        }
                    }
                }
                else if (doc.SelectedPort != null)
                {
                    // While a port is selected, the current pointer position and the port under
                    // it, if any, are passed to the connecting process.
                    doc.WhileConnectingProcess(e.WorkspaceX, e.WorkspaceY, e.Port);                    
                }
            }
        }

        protected override void GraphDocument_MouseUp(object sender, EditorMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == 0)
            {
                // When a port is selected, releasing the button passes the port under the pointer,
                // if any, to EndConnectingProcess.
                if (doc.SelectedPort != null)
                {
                    doc.EndConnectingProcess(e.Port);
                }
                else
                {
                    IPort p = e.Port;
                    // Otherwise, releasing on a connected InPort selects that port and repaints.
                    if (p != null && (p is InPort) && ((InPort)p).IsConnected())
                    {
                        doc.SelectedPort = p;
                        doc.Editor.Painter.Paint(true);
                    }
                    else if (doc.SelectedPort != null)
                    {
                        doc.SelectedPort = null;
                        doc.Editor.Painter.Paint(true);
                    }
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right && System.Windows.Forms.Control.ModifierKeys == 0)
            {
                if (e.Node != null)
                {
                    // Menus open at the screen cursor position, and a node under the pointer takes
                    // priority over a port.
                    ContextMenuFactory.GenerateNodeMenu(doc, e.Node).Show(Cursor.Position);
                }
                else if (e.Port != null)
                {
                    ContextMenuFactory.GeneratePortMenu(doc, e.Port).Show(Cursor.Position);
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == Keys.Control)
            {
                // Only the Control key on its own, with no other modifier, matches here; the
                // release must also be on an output port.
                if (e.Port != null && e.Port is OutPort)
                {
                    ContextMenuFactory.GenerateMemberMenu(doc, (OutPort)e.Port).Show(Cursor.Position);
                }
            }
        }

        protected override void GraphDocument_MouseDoubleClick(object sender, EditorMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && System.Windows.Forms.Control.ModifierKeys == 0)
            {
                if (e.Node != null)
                {
                    e.Node.OnDefaultCommand();
                }
            }
        }
    }
}
