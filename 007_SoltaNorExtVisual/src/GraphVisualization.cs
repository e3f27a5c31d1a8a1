/*
 * Attaches visual state to a graph as an extension under the id in EXT_ID. On attach it gives each
 * child node a NodeVisualization, creating one only if the node has none, and wires the node's
 * repaint events to the document editor's painter. Nodes added or removed later are wired or
 * unwired through the graph's child events, which are unsubscribed again on detach. A nested
 * paint-properties object turns the shared PaintSettings into colors, fonts, cached brushes and
 * pens, and rebuilds them whenever the settings raise Changed. The storage hooks write no data of
 * their own; after a restore they ask the graph storage to restore the node and port visualization
 * extensions.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Persistence;
using System.Drawing;

namespace SoltaNor.Ext.Visual {
    public class GraphVisualization : IExtension<IGraph>, IStorable {

        public const string EXT_ID = "DNVisual:VisualGraph";

        /// <summary>
        /// Set from outside through GraphDocument. The repaint handlers do nothing while it, its
        /// editor or its painter is null.
        /// </summary>
        private IGraphDocument doc;
        /// <summary>
        /// Set in AfterAttaching, cleared in AfterDetaching, and read by AfterRestoring.
        /// </summary>
        private IGraph graph;
        private PaintSettings ps;

        /// <summary>
        /// Color and font getters read the settings live. The Brush and Pen getters return objects
        /// built by InitBrushesAndPens, so those follow the settings only through the Changed
        /// handler.
        /// </summary>
        private class GraphPaintProperties : IPaintProperties {

            private readonly PaintSettings ps;

            private Brush bNB, bNF, bNH, bNS, bW, bI, bIT, bS;
            /// <summary>
            /// A lazily filled cache for GetBrush, keyed by theme color. It is emptied on every
            /// rebuild so that changed colors are picked up.
            /// </summary>
            private readonly Dictionary<ThemeColor, Brush> themeBrushes = new Dictionary<ThemeColor, Brush>();
            Pen pNB, pNF, pNH, pNS, pW, pI, pIT, pS;

            public GraphPaintProperties(PaintSettings ps) {
                this.ps = ps;
                // Rebuilds on every settings change. The subscription also keeps this object
                // reachable from the settings for as long as the settings live.
                this.ps.Changed += (s, e) => InitBrushesAndPens();
                InitBrushesAndPens();
            }

            private void InitBrushesAndPens() {
                bNB = new SolidBrush(ps.NodeBackground);
                bNF = new SolidBrush(ps.NodeText);
                bNH = new SolidBrush(ps.NodeBorder1);
                bNS = new SolidBrush(ps.NodeBorder2);
                bW = new SolidBrush(ps.Background);
                bI = new SolidBrush(ps.Info);
                bIT = new SolidBrush(ps.InfoText);
                bS = new SolidBrush(ps.NodeBorderSelect);

                // The highlight and shadow pens use the Pen(Color) constructor, which also gives
                // width 1. Only the selection pen is 2 wide, and GetDimension reports that width
                // for LineSelect.
                pNB = new Pen(ps.NodeBackground, 1);
                pNF = new Pen(ps.NodeText, 1);
                pNH = new Pen(ps.NodeBorder1);
                pNS = new Pen(ps.NodeBorder2);
                pW = new Pen(ps.Background, 1);
                pI = new Pen(ps.Info, 1);
                pIT = new Pen(ps.InfoText, 1);
                pS = new Pen(ps.NodeBorderSelect, 2);
                themeBrushes.Clear();
            }

            public Font Font { get { return ps.DefaultFont; } }


            public Font TitleFont { get { return ps.TitleFont; }}

            public Font InfoFont { get { return ps.InfoFont; } }

            public Color NodeBackground { get { return ps.NodeBackground; } }
            public Brush NodeBackgroundBrush { get { return bNB; } }
            public Pen NodeBackgroundPen { get { return pNB; } }

            public Color NodeForeground { get { return ps.NodeText; } }
            public Brush NodeForegroundBrush { get { return bNF; } }
            public Pen NodeForegroundPen { get { return pNF; } }

            public Color NodeHighlight { get { return ps.NodeBorder1; } }
            public Brush NodeHighlightBrush { get { return bNH; } }
            public Pen NodeHighlightPen { get { return pNH; } }

            public Color NodeShaddow { get { return ps.NodeBorder2; } }
            public Brush NodeShaddowBrush { get { return bNS; } }
            public Pen NodeShaddowPen { get { return pNS; } }

            public Color Selection { get { return ps.NodeBorderSelect; } }
            public Brush SelectionBrush { get { return bS; } }
            public Pen SelectionPen { get { return pS; } }

            public Color Workspace { get { return ps.Background; } }
            public Brush WorkspaceBrush { get { return bW; } }
            public Pen WorkspacePen { get { return pW; } }

            public Color InfoBackground { get { return ps.Info; } }
            public Brush InfoBackgroundBrush { get { return bI; } }
            public Pen InfoBackgroundPen { get { return pI; } }

            public Color InfoForeground { get { return ps.InfoText; } }
            public Brush InfoForegroundBrush { get { return bIT; } }
            public Pen InfoForegroundPen { get { return pIT; } }

            // The theme values are answered from the paint settings.
            public Font GetFont(ThemeFont font) { return font == ThemeFont.Text ? ps.InfoFont : ps.DefaultFont; }

            /// <summary>
            /// Lines use the shadow border color, selected lines the node selection color,
            /// multi-selected lines the selected-connection color and note fills the info color.
            /// Any other value falls back to the node text color.
            /// </summary>
            public Color GetColor(ThemeColor color) {
                switch(color) {
                    case ThemeColor.Line: return ps.NodeBorder2;
                    case ThemeColor.LineSelect: return ps.NodeBorderSelect;
                    case ThemeColor.LineMultiSelect: return ps.SelectedConnection;
                    case ThemeColor.NoteFill: return ps.Info;
                    default: return ps.NodeText;
                }
            }

            /// <summary>
            /// Creates at most one brush per theme color between rebuilds, so two calls with Line
            /// return the same brush until the settings change.
            /// </summary>
            public Brush GetBrush(ThemeColor color) {
                Brush b;
                if(!themeBrushes.TryGetValue(color, out b)) {
                    themeBrushes[color] = b = new SolidBrush(GetColor(color));
                }
                return b;
            }

            /// <summary>
            /// LineSelect yields the selection pen width (2); every other dimension yields the node
            /// border width.
            /// </summary>
            public float GetDimension(ThemeDimension dimension) {
                return dimension == ThemeDimension.LineSelect ? pS.Width : ps.NodeBorderWidth;
            }
        }

        /// <summary>
        /// Created once per visualization from the same settings as ps.
        /// </summary>
        private readonly IPaintProperties pp;

        public GraphVisualization(PaintSettings ps) {
            this.ps = ps;
            pp = new GraphPaintProperties(ps);
        }

        public IGraphDocument GraphDocument {
            get { return doc; }
            set { doc = value; }
        }

        public IPaintProperties PaintProperties { get { return pp; } }

        #region IExtension<IGraph> Member

        public string Id {
            get { return EXT_ID; }
        }

        /// <summary>
        /// The order matters. Existing nodes get visualizations and handlers first, then the child
        /// events are subscribed so later nodes get them too. Only after that is the graph storage,
        /// if present, asked to restore the node and port extensions with the visualization ids.
        /// The cast expects the extension under the node id to be a NodeVisualization.
        /// </summary>
        public void AfterAttaching(IGraph g) {
            graph = g;
            CoreTrace.Verbose(602, "Visualisierung an Graph angefügt.");

            NodeVisualization nodeViz;

            foreach (INode node in g.Children) {
                if (!node.HasExtension("DNVisual:VisualNode")) {
                    nodeViz = new NodeVisualization();
                    node.AttachExtension(nodeViz);
                }
                else {
                    nodeViz = (NodeVisualization)node.GetExtension("DNVisual:VisualNode");
                }

                // Both repaint events are hooked here; nodes added later get the same
                // handlers through graph_NodeAdded.
                nodeViz.CustomAreaRepaint += new EventHandler(NodeVisualization_RepaintCustomArea);
                nodeViz.NodeRepaint += NodeVisualization_NodeRepaint;
            }

            g.ChildAdded += graph_NodeAdded;
            g.ChildRemoved += graph_NodeRemoved;

            // Restore extensions from node and port for visualization
            if (g.GraphStorage != null) {
                g.GraphStorage.RestoreNodeExtensions(g, new string[] { "DNVisual:VisualNode" });
                g.GraphStorage.RestorePortExtensions(g, new string[] { "DNVisual:VisualPort" });
            }
        }

        /// <summary>
        /// Uses the same lookup-or-create as AfterAttaching, so nodes added later behave like the
        /// initial ones.
        /// </summary>
        void graph_NodeAdded(object sender, ChildEventArgs<IGraph, INode> e) {
            NodeVisualization nodeViz;

            if (!e.Child.HasExtension("DNVisual:VisualNode")) {
                nodeViz = new NodeVisualization();
                e.Child.AttachExtension(nodeViz);
            }
            else {
                nodeViz = (NodeVisualization)e.Child.GetExtension("DNVisual:VisualNode");
            }

            nodeViz.CustomAreaRepaint += NodeVisualization_RepaintCustomArea;
            nodeViz.NodeRepaint += NodeVisualization_NodeRepaint;
        }

        /// <summary>
        /// Only unhooks the handlers; the visualization extension stays attached to the removed
        /// node.
        /// </summary>
        void graph_NodeRemoved(object sender, ChildEventArgs<IGraph, INode> e) {
            if (e.Child.HasExtension("DNVisual:VisualNode")) {
                NodeVisualization nodeViz = (NodeVisualization)e.Child.GetExtension("DNVisual:VisualNode");
                nodeViz.CustomAreaRepaint -= NodeVisualization_RepaintCustomArea;
                nodeViz.NodeRepaint -= NodeVisualization_NodeRepaint;
            }
        }

        /// <summary>
        /// Removes the child-event handlers from the graph stored at attach time and clears that
        /// field. Handlers already hooked on node visualizations stay in place.
        /// </summary>
        public void AfterDetaching(IGraph g) {
            graph.ChildAdded -= graph_NodeAdded;
            graph.ChildRemoved -= graph_NodeRemoved;
            graph = null;
        }

        /// <summary>
        /// Repaints only the custom area of the sending node; senders that are not a
        /// NodeVisualization are ignored.
        /// </summary>
        private void NodeVisualization_RepaintCustomArea(object sender, EventArgs e) {
            if (doc == null || doc.Editor == null || doc.Editor.Painter == null)
                return;

            NodeVisualization nodeViz = sender as NodeVisualization;
            if (nodeViz != null)
                doc.Editor.Painter.PaintNodeCustomArea(nodeViz);
        }

        /// <summary>
        /// Any node repaint requests a full painter repaint with argument true, whichever node
        /// fired it.
        /// </summary>
        private void NodeVisualization_NodeRepaint(object sender, EventArgs e) {
            if (doc == null || doc.Editor == null || doc.Editor.Painter == null)
                return;

            doc.Editor.Painter.Paint(true);
        }

        public void BeforeStoring() {
        }

        /// <summary>
        /// Needs graph to be set, meaning the extension is attached. Unlike AfterAttaching, it
        /// passes types here rather than id strings.
        /// </summary>
        public void AfterRestoring() {
            // Restore NodeVisualization and PortVisualization in order to OnRestore() calls
            graph.GraphStorage.RestoreNodeExtensions(graph, new Type[] { typeof(NodeVisualization) });
            graph.GraphStorage.RestorePortExtensions(graph, new Type[] { typeof(PortVisualization) });
        }

        #endregion

        #region IStorable Member

        public void OnStore(IPropertyWriter writer) {
        }

        public void OnRestore(IPropertyReader reader) {

        }

        /// <summary>
        /// Together with the empty OnStore and OnRestore, this means the extension contributes no
        /// stored properties of its own.
        /// </summary>
        public bool IsUsingStorage {
            get { return false; }
        }

        #endregion
    }
}
