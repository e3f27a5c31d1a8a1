using System;
using System.Drawing;
using System.Windows.Forms;
using GC = SoltaNor.Core;

namespace SoltaNor.Ext.Visual
{
    /// <summary>
    /// This is an abstract implementation of a {@link core ISubGraphNode} which shows 
    /// the progress with a bar diagram.
    /// It may be used by nodes which are not {@link IParallelNode parallelized},
    /// But it is typical for the use to connected to {@link ParallelDN the parallelizing design pattern}
    /// deliverd in its original assembly.
    /// <para>The {@link #Progress} is expected in the range of [0.0f ... 1.0f],
    /// where 1.0f paints the bar with full length.
    /// </para>
    /// </summary>
    public abstract class ProgressNode : GC.StreamNode
    {
        private NodeVisualization nVis;
        private float progress;
        /// <summary>
        /// simple constructor, sets the parallelize property to shared.
        /// </summary>
        protected ProgressNode() {
            // Progress nodes run in the one thread shared by single-threaded tasks; subclasses can change
            // it after this constructor.
            this.Parallelizing = GC.Parallelizing.SingleThreaded;
        }
        /// <summary>install the visualization</summary>
        protected override void BeforeUseExtension(string id) {
            // The visualization is built lazily and only once, when the "DNVisual:VisualNode"
            // extension is first used.
            if (id == "DNVisual:VisualNode") {
                if (nVis == null) {
					nVis = new NodeVisualization();
                    // The 48 by 8 client area is the bar's space; UseCaptionWidth lets the caption
                    // decide the width.
                    nVis.ClientHeight = 8;
	                nVis.ClientWidth = 48;
                    nVis.UseCaptionWidth = true;
                    nVis.CustomAreaPaint += PaintCustomArea;
                    // Subclasses configure the visualization, for example by adding ports, before
                    // it is attached as an extension.
                    InitVisualization(nVis);
                    AttachExtension(nVis);
                }
            }
        }//method
        
        /// <summary>This method can be implemented to add for example custom ports 
        /// to the visualization</summary>
        protected virtual void InitVisualization(NodeVisualization nVis) {
        }

        public float Progress {
            get {
                return this.progress;
            }
            set {
                // The value is stored without clamping; before the visualization exists it is only
                // stored, with no repaint.
                this.progress = value;
                if (nVis != null) nVis.RepaintCustomArea();
            }
        }
        private void PaintCustomArea(object sender, PaintEventArgs e) {
            RectangleF r = nVis.ClientRectangle;
            if (r.Height > 0) {
                // The bar width grows with progress: with a width of 48, progress 0.5 fills 24
                // units and 1.0 fills the whole width.
                float fixedClientWidth = r.Width * this.progress;
                e.Graphics.FillRectangle(
                    SystemBrushes.Highlight,
                    r.X,
                    r.Y, 
                    fixedClientWidth,
                    r.Height
                );
            }
        }

    }
}
