/*
 * Contract for an editor over a graph document: it exposes its control, painter and current tool,
 * finds the node under a mouse position, and converts between pixel and workspace coordinates in
 * both directions.
 */
using System.Windows.Forms;
using System.Drawing;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Visual {
    public interface IEditor {
        IGraphDocument GraphDocument { get; }
        EditorControl Control { get; }
        IPainter Painter { get; }

        IEditorTool CurrentTool { get; set; }
        void RegisterTools(params IEditorTool[] tools);

        SoltaNor.Core.INode GetNodeByMouse(int x, int y, bool border);

        float PixelToWorkspaceX(int x);
        float PixelToWorkspaceY(int y);
        RectangleF PixelToWorkspace(Rectangle r);
        int WorkspaceToPixelX(float x);
        int WorkspaceToPixelY(float y);
        Rectangle WorkspaceToPixel(RectangleF r);
        void ResizeView();
    }
}
