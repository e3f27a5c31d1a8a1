/*
 * Base for stream nodes that create their visual extensions lazily. When the DNVisual:VisualNode
 * or DNVisual:NodeControlPanel extension is requested, BeforeUseExtension builds, initializes and
 * attaches the matching extension once, if the constructor flags allow it. Subclasses customize
 * through InitVisualization, InitControlPanel and PaintCustomArea. They can also set
 * CustomAreaPicture, which is drawn from the visualization's CustomAreaPaint event before
 * PaintCustomArea runs.
 */
using SoltaNor.Core;
using System.Drawing;
using SoltaNor.Persistence;
using System.Windows.Forms;
using SoltaNor.Model;
using SoltaNor.Ext.Visual.Properties;

namespace SoltaNor.Ext.Visual {
    public abstract class VisualNode : StreamNode {
        /// <summary>
        /// Fixed at construction; when false, a DNVisual:VisualNode request creates nothing.
        /// </summary>
        private readonly bool useVisualization;
        private NodeVisualization nodeVisualization;

        private readonly bool useControlPanel;
        private NodeControlPanelExtension nodeControlPanelExtension;

        private Image customAreaPicture;

        public VisualNode(bool useVisualization) : this(useVisualization, false) { }

        public VisualNode(bool useVisualization, bool useControlPanel) {
            this.useVisualization = useVisualization;
            this.useControlPanel = useControlPanel;
        }

        /// <summary>
        /// Each extension is created at most once, since the null checks stop a second request from
        /// building another; unknown ids fall through untouched. The Init hooks run before
        /// attaching, so subclass settings are in place when the extension is attached.
        /// </summary>
        protected override void BeforeUseExtension(string id) {
            switch(id) {
                case "DNVisual:VisualNode":
                    if(useVisualization && nodeVisualization == null) {
                        nodeVisualization = new NodeVisualization();
                        InitVisualization(nodeVisualization);
                        this.AttachExtension(nodeVisualization);
                        // Custom-area paints of this visualization are routed to
                        // OnPaintCustomArea.
                        nodeVisualization.CustomAreaPaint += OnPaintCustomArea;
                    }
                    break;
                case "DNVisual:NodeControlPanel":
                    if(useControlPanel && nodeControlPanelExtension == null) {
                        nodeControlPanelExtension = new NodeControlPanelExtension();
                        InitControlPanel(nodeControlPanelExtension);
                        this.AttachExtension(nodeControlPanelExtension);
                    }
                    break;
            }
        }

        /// <summary>
        /// Empty by default; overrides can configure the new visualization before it is attached.
        /// </summary>
        protected virtual void InitVisualization(NodeVisualization nVis) {
        }

        private void OnPaintCustomArea(object sender, System.Windows.Forms.PaintEventArgs e) {
            // The picture is drawn centred first, so PaintCustomArea can draw over it.
            Image pic = customAreaPicture;
            if(pic != null) {
                Rectangle r = e.ClipRectangle;
                // Integer centring: a 40x20 picture in a clip rectangle at (10,10) sized 100x60 is
                // drawn at (40,30). A picture larger than the area gets a negative offset and is
                // clipped.
                e.Graphics.DrawImage(pic, r.X + (r.Width - pic.Width) / 2, r.Y + (r.Height - pic.Height) / 2, pic.Width, pic.Height);
            }
            // Dereferences the graph visualization to get paint properties, so the node
            // visualization must belong to one when painting.
            this.PaintCustomArea(e.Graphics, e.ClipRectangle, nodeVisualization.GraphVisualization.PaintProperties);
        }
        protected virtual void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) { }
        /// <summary>
        /// These repaint helpers do nothing until the visualization exists, so they can be called
        /// before first use.
        /// </summary>
        /// <summary>
        /// Picture shown in the custom area; the area grows to hold it.
        /// </summary>
        protected Image CustomAreaPicture {
            get { return customAreaPicture; }
            // The client size only grows: a 50x30 client with an 80x20 picture becomes 80x30. A
            // null picture or a missing visualization leaves the size alone, but the repaint
            // request still runs.
            set {
                customAreaPicture = value;
                if(nodeVisualization != null && value != null) {
                    nodeVisualization.ClientWidth = System.Math.Max(nodeVisualization.ClientWidth, value.Width);
                    nodeVisualization.ClientHeight = System.Math.Max(nodeVisualization.ClientHeight, value.Height);
                }
                SaveRepaintCustomArea();
            }
        }

        protected void SaveRepaintCustomArea() {
            if(nodeVisualization!=null) {
                nodeVisualization.RepaintCustomArea();
            }
        }
        protected void SaveRepaintNode() {
            if(nodeVisualization != null) {
                nodeVisualization.RepaintNode();
            }
        }

        /// <summary>
        /// Default panel is a filling label with a resource text; overrides replace it by assigning
        /// another Control.
        /// </summary>
        protected virtual void InitControlPanel(NodeControlPanelExtension ctrlPanelExt) {
            Label lblTemp = new Label();
            lblTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            lblTemp.Text = Resources.VisualNode_OverrideInitControlPanel;
            ctrlPanelExt.Control = lblTemp;
        }

        public NodeVisualization NodeVisualization {
            get { return nodeVisualization; }
        }
        public NodeControlPanelExtension NodeControlPanelExtension {
            get { return nodeControlPanelExtension; }
        }
    }
}
