/*
 * Holds the on-canvas geometry and display flags of one graph node as an extension attached to
 * that node, and lays out the node's port visualizations around its frame. When attached, it
 * records the owner node, gives each port without a PortVisualization an automatic one, measures
 * the type caption and then runs ArrangePorts. ArrangePorts writes minWidth and minHeight, which
 * Rectangle uses as lower bounds for the frame. Positions snap to an 8-unit grid no smaller than
 * 16 and mark the owning graph dirty when they change. OnStore and OnRestore persist the position
 * plus the deletable and moveable flags.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SoltaNor.Persistence;
using SoltaNor.Core;
using SoltaNor.Model;

namespace SoltaNor.Ext.Visual
{
    /*** *****************************************************
     * Klasse die die Visualisierung eines Knoten enthält
     */
    public class NodeVisualization : IExtension<INode>, IStorable
    {
        /// <summary>
        /// Key under which this extension is attached to a node and looked up again; GetFrom and Id
        /// use the same string.
        /// </summary>
        public const string EXT_ID = "DNVisual:VisualNode";

        /// <summary>
        /// Shared Graphics used only to measure text. The static constructor creates it once from a
        /// tiny bitmap, so captions can be measured without a control or a paint event.
        /// </summary>
        private static readonly Graphics txtMeasureGraphics;

    	static NodeVisualization()
    	{
    		// Nothing is ever drawn on this bitmap, so its size does not matter; it only has to
    		// exist so that Graphics.FromImage returns a measuring surface.
    		Bitmap tmpBmp = new Bitmap(2,2,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
    		txtMeasureGraphics = Graphics.FromImage(tmpBmp);
    	}
    	
    	/// <summary>
    	/// Returns the measured size with the width rounded up to a whole pixel, e.g. 41.2 becomes
    	/// 42, so the caption never gets clipped.
    	/// </summary>
    	public static SizeF MeasureString(string text, Font font)
    	{
    		// The height is returned unrounded; AfterAttaching uses only the rounded width, as
    		// captionWidth.
    		SizeF size = txtMeasureGraphics.MeasureString(text, font);
    		return new SizeF((float)Math.Ceiling(size.Width), size.Height);
    	}
    	
        /**
         * Holt das NodeVisualization-Objekt von einem Knoten.
         * Sollte es keines geben, wird eines erzeugt.
         */
        public static NodeVisualization GetFrom(INode node)
        {
            // An existing instance is returned through an "as" cast, so an object of another type
            // stored under this key yields null; otherwise a new instance is attached to the node
            // and returned.
            if(node.HasExtension(NodeVisualization.EXT_ID))
            {
                return node.GetExtension(NodeVisualization.EXT_ID) as NodeVisualization;
            }
            else
            {
                NodeVisualization nv = new NodeVisualization();
                node.AttachExtension(nv);
                return nv;
            }
        }

        /**
         * Event das für die Knotenvisualisierung signalisiert,
         * dass der Rahmenbereich neu gezeichnet werden soll.
         */
        public event PaintEventHandler CustomAreaPaint;

        /**
         * Event das signalisiert, dass der Rahmenbereich neu gezeichnet
         * werden soll, weil eine Operation von außen diesen bedingt.
         */
        public event EventHandler CustomAreaRepaint;

        /**
         * Event das signalisiert, dass der Knoten neu gezeichnet
         * werden soll, weil eine Operation von außen diesen bedingt.
         */
        public event EventHandler NodeRepaint;

        /**
         * Senden eines Events an den Rahmenbereich.
         */
        public void OnCustomAreaPaint(Graphics g, RectangleF clipR)
        {
            // PaintEventArgs needs an integer Rectangle, so each float component is truncated
            // toward zero, e.g. (10.7, 3.2, 40.9, 20.5) becomes (10, 3, 40, 20).
            if(CustomAreaPaint!=null)
            {
                CustomAreaPaint(this, new PaintEventArgs(g, new Rectangle((int)clipR.X, (int)clipR.Y, (int)clipR.Width, (int)clipR.Height)));
            }
        }

        /**
         * Rahmenbereich neuzeichnen.
         */
        public void RepaintCustomArea()
        {
            // Only raises the event; the redraw itself is done by the subscribers, and without
            // subscribers nothing happens.
            if(CustomAreaRepaint!=null)
            {
                CustomAreaRepaint(this, EventArgs.Empty);
            }
        }

        /**
         * Knoten neuzeichnen.
         */
        public void RepaintNode()
        {
            if(NodeRepaint!=null)
            {
                NodeRepaint(this, EventArgs.Empty);
            }
        }

        /**
         * Setzt die Position des Knoten.
         */
        public void SetPosition(float x, float y)
        {
            // Both coordinates go through the property setters, so each one is snapped to the grid
            // and marks the graph dirty only if its snapped value actually changes.
            PosX = x;
            PosY = y;
        }

        /**
         * Stellt fest ob die Mausposition innerhalb des Knotens liegt.
         */
        public bool IsMouseInside(float x, float y, bool border)
        {
            // With border true, a hit is reported only in the band between OuterRectangle and
            // Rectangle, where the ports sit; with border false, only inside the frame itself.
            if(border)
            {
                RectangleF outerRect = OuterRectangle;
                if(outerRect.Contains(x, y))
                {
                    return (!Rectangle.Contains(x, y));
                }
            }
            else
            {
                return Rectangle.Contains(x, y);
            }

            return false;
        }

        /// <summary>
        /// Rejects points outside OuterRectangle first, then asks each port that has a
        /// visualization, in child order. The first port that reports a hit is returned, and null
        /// means no port was hit.
        /// </summary>
        public IPort GetPortByMouse(float x, float y)
        {
            if(OuterRectangle.Contains(x, y))
            {
                foreach (IPort p in node.Children)
                {
                    if(p.HasExtension(PortVisualization.EXT_ID))
                    {
                        PortVisualization pv = (PortVisualization)p.GetExtension(PortVisualization.EXT_ID);
                        if(pv.IsMouseInside(x, y))
                        {
                            return pv.OwnerPort;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Places each port visualization relative to the frame's top-left corner and records
        /// minWidth and minHeight, the extent the port rows need. Ports are grouped by side,
        /// sorted, and spread along that side at the side length divided by count+1, but never
        /// closer than 2.5 radii.
        /// </summary>
        public void ArrangePorts()
        {
            // Before the visualization is attached there are no ports to arrange; attaching
            // arranges them.
            if(node == null) return;
            List<PortVisualization> leftPortVis = new List<PortVisualization>();
            List<PortVisualization> topPortVis = new List<PortVisualization>();
            List<PortVisualization> rightPortVis = new List<PortVisualization>();
            List<PortVisualization> bottomPortVis = new List<PortVisualization>();

            // Cleared before Rectangle is read below, so the spacing is based on the caption and
            // client size alone and not on the minimums left by the previous layout.
            minHeight = 0;
            minWidth = 0;

            // Die Portvisualisierungen sammeln
            foreach (IPort p in node.Children)
            {
                // A port keeps the orientation it already has; an orientation matching none of the
                // four cases leaves the port unplaced.
                if(p.HasExtension(PortVisualization.EXT_ID))
                {
                    PortVisualization pv = (PortVisualization)p.GetExtension(PortVisualization.EXT_ID);
                    switch(pv.Orientation)
                    {
                        case PortOrientation.LEFT:
                            leftPortVis.Add(pv);
                            break;

                        case PortOrientation.TOP:
                            topPortVis.Add(pv);
                            break;

                        case PortOrientation.RIGHT:
                            rightPortVis.Add(pv);
                            break;

                        case PortOrientation.BOTTOM:
                            bottomPortVis.Add(pv);
                            break;
                    }
                }
                else
                {
                    // Auto-Descriptor Hinzufügen
                    if(p is InPort)
                    {
                        // A port without a visualization gets one on the spot: an InPort goes on
                        // the left, any other port on the right. Both pass 0 as the second
                        // constructor argument, whereas AfterAttaching passes a running count.
                        PortVisualization pv = new PortVisualization(PortOrientation.LEFT, 0);
                        p.AttachExtension(pv);
                        leftPortVis.Add(pv);
                    }
                    else
                    {
                        PortVisualization pv = new PortVisualization(PortOrientation.RIGHT, 0);
                        p.AttachExtension(pv);
                        rightPortVis.Add(pv);
                    }
                }
            }

            // Rechteck des Knoten holen
            RectangleF nvRect = Rectangle;
            float tmpOffset;

            // Portvisualisierungen sortieren
            leftPortVis.Sort(PortVisSortCompare);
            // Each side is ordered by PortVisSortCompare, so placement follows SortIndex and then
            // the port name.
            topPortVis.Sort(PortVisSortCompare);
            rightPortVis.Sort(PortVisSortCompare);
            bottomPortVis.Sort(PortVisSortCompare);

            // Maße anpassen
            minHeight = 0;
            minWidth = 0;

            // Ports anordnen
            if(leftPortVis.Count > 0)
            {
                // Example: a 60-high frame with two left ports of radius 4 gives 60/3 = 20, which
                // beats 2.5*4 = 10, so the ports land at y = 20 and 40. With radius 10, 25 wins
                // instead: the ports land at 25 and 50, and tmpOffset ends at 75, so minHeight
                // becomes 74.
                float spacing = nvRect.Height/(leftPortVis.Count+1);
                foreach (PortVisualization pv in leftPortVis)
                {
                    if((pv.Radius*2.5) > spacing)
                    {
                        spacing = (pv.Radius*2.5f);
                    }
                }
                tmpOffset = spacing;

                foreach (PortVisualization pv in leftPortVis)
                {
                    // Each centre sits one radius left of the frame, so the port circle touches
                    // the edge from outside.
                    pv.RelPosX = -pv.Radius;
                    pv.RelPosY = tmpOffset;
                    tmpOffset += spacing;
                }
                
                // After the loop, tmpOffset lies one spacing past the last port. Rectangle clamps
                // to minHeight-1 and then adds 1, so the frame height ends up equal to the value
                // stored here.
                tmpOffset--;
                if(tmpOffset>minHeight) minHeight = tmpOffset;
            }

            if(topPortVis.Count > 0)
            {
                // Same scheme along the top edge, measured against the frame width; the result
                // bounds minWidth.
                float spacing = nvRect.Width/(topPortVis.Count+1);
                foreach (PortVisualization pv in topPortVis)
                {
                    if((pv.Radius*2.5) > spacing)
                    {
                        spacing = (pv.Radius*2.5f);
                    }
                }
                tmpOffset = spacing;

                foreach (PortVisualization pv in topPortVis)
                {
                    pv.RelPosX = tmpOffset;
                    pv.RelPosY = -pv.Radius;
                    tmpOffset += spacing;
                }

                tmpOffset--;
                if(tmpOffset>minWidth) minWidth = tmpOffset;
            }

            if(rightPortVis.Count > 0)
            {
                float spacing = nvRect.Height/(rightPortVis.Count+1);
                foreach (PortVisualization pv in rightPortVis)
                {
                    if((pv.Radius*2.5) > spacing)
                    {
                        spacing = (pv.Radius*2.5f);
                    }
                }
                tmpOffset = spacing;

                foreach (PortVisualization pv in rightPortVis)
                {
                    // Uses the current frame width for now; if the top or bottom rows set
                    // minWidth, this x is replaced below.
                    pv.RelPosX = nvRect.Width + pv.Radius;
                    pv.RelPosY = tmpOffset;
                    tmpOffset += spacing;
                }

                tmpOffset--;
                if(tmpOffset>minHeight) minHeight = tmpOffset;
            }

            if(bottomPortVis.Count > 0)
            {
                float spacing = nvRect.Width/(bottomPortVis.Count+1);
                foreach (PortVisualization pv in bottomPortVis)
                {
                    if((pv.Radius*2.5) > spacing)
                    {
                        spacing = (pv.Radius*2.5f);
                    }
                }
                tmpOffset = spacing;

                foreach (PortVisualization pv in bottomPortVis)
                {
                    pv.RelPosX = tmpOffset;
                    pv.RelPosY = nvRect.Height + pv.Radius;
                    tmpOffset += spacing;
                }

                tmpOffset--;
                if(tmpOffset>minWidth) minWidth = tmpOffset;
            }

            // When the top or bottom rows set minWidth, the right ports move out to minWidth plus
            // their radius plus 1, e.g. minWidth 74 and radius 4 give x = 79.
            if(minWidth > 0)
            {
                if(rightPortVis.Count>0)
                {
                    foreach (PortVisualization pv in rightPortVis)
                    {
                        pv.RelPosX = minWidth + pv.Radius + 1;
                    }
                }
            }

            // Same for the bottom ports, measured against the minHeight set by the left and right
            // rows.
            if(minHeight > 0)
            {
                if(bottomPortVis.Count>0)
                {
                    foreach (PortVisualization pv in bottomPortVis)
                    {
                        pv.RelPosY = minHeight + pv.Radius + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Orders by SortIndex and breaks ties with string.CompareTo on the owner port names, which
        /// is a culture-sensitive comparison.
        /// </summary>
        private static int PortVisSortCompare(PortVisualization pv1, PortVisualization pv2)
        {
            int result = pv1.SortIndex.CompareTo(pv2.SortIndex);
            if(result == 0)
            {
                result = pv1.OwnerPort.Name.CompareTo(pv2.OwnerPort.Name);
            }
            return result;
        }

        // *** OBJEKTVARIABLEN

        private INode node;
        /// <summary>
        /// The default 16 equals the smallest position CorrectKoordinate allows.
        /// </summary>
        private float posX = 16;
        private float posY = 16;
        private float clientWidth = 64;
        /// <summary>
        /// Zero makes CustomArea false, so the node has no client area until a positive height is
        /// set.
        /// </summary>
        private float clientHeight = 0;
        /// <summary>
        /// Pixel width of the type caption, set in AfterAttaching; Rectangle and ClientRectangle
        /// size and centre the name row with it.
        /// </summary>
        private float captionWidth = 0;
        private bool useCaptionWidth = false;
        /// <summary>
        /// Extent the port rows need, written by ArrangePorts and used by Rectangle as lower bounds
        /// for the frame.
        /// </summary>
        private float minWidth = 0;
        private float minHeight = 0;
        private bool deletable = true;
        private bool moveable = true;
        private bool showName = true;

        // *** EIGENSCHAFTEN

        /**
         * Gibt die X-Koordinate der Position des Knoten zurück oder setzt sie.
         */
        public float PosX
        {
            get
            {
                return posX;
            }
            set
            {
                // Compares after snapping, so a drag that stays inside one grid cell neither moves
                // the node nor marks the graph dirty.
                float corrVal = CorrectKoordinate(value);
                if(corrVal!=posX)
                {
                    posX = corrVal;
                    if(node.Graph!=null)
                    {
                        node.Graph.Dirty = true;
                    }
                }
            }
        }

        /**
         * Gibt die Y-Koordinate der Position des Knoten zurück oder setzt sie.
         */
        public float PosY
        {
            get
            {
                return posY;
            }
            set
            {
                float corrVal = CorrectKoordinate(value);
                if(corrVal!=posY)
                {
                    posY = corrVal;
                    if(node.Graph!=null)
                    {
                        node.Graph.Dirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rounds to the nearest multiple of 8 and clamps to at least 16, e.g. 37 gives
        /// round(4.625)*8 = 40, and 4 gives 0, which becomes 16. Math.Round rounds halves to even,
        /// so 12 (1.5) and 20 (2.5) both give 16.
        /// </summary>
        private static float CorrectKoordinate(float value)
        {
            float tmp = (float)Math.Round(value/8d)*8;
            if(tmp<16) tmp = 16;
            return tmp;
        }

        /// <summary>
        /// Applies the same snapping without moving anything, so a caller can tell whether a
        /// pointer position would put the node in a different grid cell.
        /// </summary>
        public bool CheckForNewPosition(float x, float y)
        {
            float xv = CorrectKoordinate(x);
            float yv = CorrectKoordinate(y);

            return ((xv != posX) || (yv != posY));
        }

        public bool UseCaptionWidth
        {
            get { return useCaptionWidth; }
            set { useCaptionWidth=value; }
        }

        /**
         * Gibt die Breite des "Client-Bereiches" eines Knotens zurück oder setzt sie.
         */
        public float ClientWidth
        {
            // With UseCaptionWidth set, reads return captionWidth while assignments still go to
            // clientWidth.
            get {
                if(UseCaptionWidth)
                {
                    return captionWidth;
                }
                else
                {
                    return clientWidth;
                }
            }
            set
            {
                clientWidth = (float)Math.Round(value);
            }
        }

        /**
         * Gibt die Höhe des "Client-Bereiches" eines Knotens zurück oder setzt sie.
         */
        public float ClientHeight
        {
            get { return clientHeight; }
            set { clientHeight=(float)Math.Round(value); }
        }

        /**
         * Gibt das Rechteck des Knoten zurück.
         */
        public RectangleF Rectangle
        {
            get
            {
                // Height is the client height plus 12 with a custom area or 8 without, plus 16 for
                // the name row. Width is 12 plus the wider of caption and client when there is a
                // custom area, or the caption alone when only the name shows. Example: caption 42,
                // no custom area, name shown gives width 12+42+1 = 55 and height 8+16+1 = 25.
                float rectHeight = ClientHeight + (CustomArea?12:8) + (ShowName?16:0);
                float rectWidth = 12;

                if(CustomArea)
                {
                    if(ShowName && (captionWidth > ClientWidth))
                    {
                        rectWidth += captionWidth;
                    }
                    else
                    {
                        rectWidth += ClientWidth;
                    }
                }
                else if(ShowName)
                {
                    rectWidth += captionWidth;
                }

                // Port rows can only enlarge the frame; the -1 here and the +1 below make the
                // final size equal minWidth or minHeight exactly.
                if(rectWidth<(minWidth-1)) rectWidth=minWidth-1;
                if(rectHeight<(minHeight-1)) rectHeight=minHeight-1;

                return new RectangleF(posX, posY, rectWidth+1, rectHeight+1);
            }
        }

        /**
         * Gibt das äußere Rechteck zurück (inkl. der Elemente die aus den Rahmen hinausragen)
         */
        public RectangleF OuterRectangle
        {
            get
            {
                // Inflates the frame by twice the largest port radius on each side, which exactly
                // covers ports centred one radius outside the edge.
                float maxDist = 0;

                foreach (IPort p in node.Children)
                {
                    if(p.HasExtension(PortVisualization.EXT_ID))
                    {
                        PortVisualization pv = (PortVisualization)p.GetExtension(PortVisualization.EXT_ID);
                        if(pv.Radius > maxDist)
                        {
                            maxDist = pv.Radius;
                        }
                    }
                }

                RectangleF nvRect = Rectangle;
                nvRect.Inflate(maxDist*2, maxDist*2);
                return nvRect;
            }
        }

        /**
         * Gibt das innere Rechteck zurück (zum Neuzeichnen der Fläche benötigt)
         */
        public RectangleF ClientRectangle
        {
            get
            {
                // The top offset is 22 with the name row and 7 without, and the left offset is 7.
                // A caption wider than the client area centres the area under it, e.g. caption 80
                // and client 60 shift it right by 10.
                float offsetY = posY+(ShowName?21:6)+1;
                float offsetX = posX+6+1;
                if(showName)
                {
                    if(captionWidth>ClientWidth)
                    {
                        offsetX += (captionWidth-ClientWidth)/2;
                    }
                }
                return new RectangleF(offsetX, offsetY, ClientWidth, ClientHeight);
            }
        }

        public bool CustomArea
        {
            // A positive client height is the only thing that switches the custom area on.
            get { return (clientHeight>0); }
        }

        /// <summary>
        /// Optional override for drawing the node body; when it is null, Painter falls back to the
        /// theme's DrawNode.
        /// </summary>
        public NodePaintHandler PaintHandler
        {
            get;
            set;
        }

        /**
         * Knoten zu dem die Visualisierung gehört
         */
        public INode OwnerNode
        {
            get { return node; }
        }

        /**
         * Knoten vom Benutzer löschbar?
         */
        public bool Deletable
        {
            get { return deletable; }
            // Marks the graph dirty even when the value does not change, and requires the node to
            // be attached and to belong to a graph.
            set { deletable=value; node.Graph.Dirty = true; }
        }

        /**
         * Knoten vom Benutzer Verschiebbar?
         */
        public bool IsMoveable
        {
            get { return moveable;  }
            set { moveable=value; node.Graph.Dirty = true; }
        }
        
        /**
         * Name anzeigen?
         */
        public bool ShowName
        {
            get { return showName;  }
            set { showName=value; }
        }

        /**
         * Liefert die Visualisierung für einen Port von dieser Visualisierung zurück.
         */
        public PortVisualization GetPortVisualization(string portId)
        {
            // Looks the child up by id through the node's indexer; the cast requires that child to
            // be a port.
            return (PortVisualization)((IPort)node[portId]).GetExtension(PortVisualization.EXT_ID);
        }

        /**
         * Gibt die Visualisierung des Graphen zurück
         */
        public GraphVisualization GraphVisualization
        {
            get
            {
                return (GraphVisualization)node.Graph.GetExtension(GraphVisualization.EXT_ID);
            }
        }

        public string Id
        {
            get { return NodeVisualization.EXT_ID; }
        }

        /* Nach dem Anhängen der Extension an einen Node
         * EXT: AfterAttaching
         */
        public void AfterAttaching(INode g)
        {
            // Stored first because ArrangePorts and the rectangle getters read node.
            node = g;

            /* Nachschauen welche(r) Port(s) keine Visualisierung haben. Diese Ports werden mit
             * Auto-Descriptors versehen.
             */
            int pcnt = 0;
            foreach (IPort p in g.Children)
            {
                // Each generated descriptor receives the next value of pcnt as its second
                // constructor argument, counting in child order.
                if(!p.HasExtension(PortVisualization.EXT_ID))
                {
                    p.AttachExtension(GenerateVisualAutoDescriptor(p, ref pcnt));
                }
            }

            /* Nun die Portvisualisierungen anordnen */
            captionWidth = MeasureString(g.TypeCaption, SystemFonts.DefaultFont).Width;
            
            // The caption width must be known before this call, because ArrangePorts spaces ports
            // along Rectangle, whose width depends on it.
            ArrangePorts();
            
            // Zusätzlich: Knoten eines Teilgraphen erhalten ein Bedienfeld
            
            if((g is SoltaNor.Core.Nodes.NSubGraph) && (!g.HasExtension(NodeControlPanelExtension.EXT_ID)))
            {
            	// The HasExtension check keeps repeated attaching from giving a subgraph node a
            	// second control panel.
            	NodeControlPanelExtension nvpe = new NodeControlPanelExtension();
            	nvpe.Control = new SubGraphControlPanel((SoltaNor.Core.Nodes.NSubGraph)g);
            	nvpe.Control.Dock = DockStyle.Fill;
            	g.AttachExtension(nvpe);
            }
        }

        /**
         * Generiert lokal einen automatischen Descriptor für Ports
         */
        private static PortVisualization GenerateVisualAutoDescriptor(IPort p, ref int cnt)
        {
            if(p is InPort)
                return new PortVisualization(PortOrientation.LEFT, cnt++);
            else
                return new PortVisualization(PortOrientation.RIGHT, cnt++);
        }

        /* Wenn die Extension von einem Node gelöst wird
         * EXT: AfterDetaching
         */
        public void AfterDetaching(INode n)
        {
            // From now on, ArrangePorts returns early because it checks node for null.
            node = null;
        }

        /* Schreibvorgang 
         * EXT: OnStore
         */
        public void OnStore(IPropertyWriter writer)
        {
            // Only the position and the two user flags are written. The "deleteable" key must
            // match OnRestore exactly.
            writer.WriteProperty("posX", posX);
            writer.WriteProperty("posY", posY);
            writer.WriteProperty("deleteable", deletable);
            writer.WriteProperty("moveable", moveable);
        }

        /* Lesevorgang 
         * EXT: OnRestore
         */
        public void OnRestore(IPropertyReader reader)
        {
            // Assigns the fields directly, so restored values skip grid snapping and the dirty
            // flag. Missing keys default to 0 for the position and true for the flags.
            posX = reader.ReadPropertyAsSingle("posX", 0);
            posY = reader.ReadPropertyAsSingle("posY", 0);
            deletable = reader.ReadPropertyAsBoolean("deleteable", true);
            moveable = reader.ReadPropertyAsBoolean("moveable", true);
        }
        
        public void AfterRestoring()
		{}
		
        /// <summary>
        /// Always true, so this extension always takes part in storage.
        /// </summary>
        public bool IsUsingStorage
        {
            get { return true; }
        }
    }
}
