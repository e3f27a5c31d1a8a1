/*
 * Renders a node graph onto a GDI+ Graphics surface, taking every color, width and font from one
 * shared PaintSettings object at draw time. Each drawing method builds its pens and brushes during
 * the call, so a settings change shows on the next repaint. DrawNode paints the framed body, the
 * immovable marker, the selection frame and the caption. DrawNodeCustomArea then clips to the
 * client rectangle and lets the node's own handler paint there. Connections are drawn as polylines
 * from the input-side port through its pins to the output-side port, and Draw3DBorder supplies the
 * raised or sunken box used by both node methods.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual {
    public class DefaultTheme : ITheme {

        /// <summary>
        /// Shared with whoever created the theme; values are read from it on every call, not
        /// cached.
        /// </summary>
        protected PaintSettings ps;

        public DefaultTheme(PaintSettings ps) {
            this.ps = ps;
        }

        public virtual void DrawBackground(Graphics g) {
            g.Clear(ps.Background);
        }

        /// <summary>
        /// Draws in layers: the filled 3D box, then a frame inset by 4 in the disabled-port color
        /// for nodes that cannot move, then a frame inset by 3 for selection, then the caption at
        /// offset (6,5). Later layers overdraw earlier ones.
        /// </summary>
        public virtual void DrawNode(Graphics g, NodeVisualization nodeViz, bool selected) {
            RectangleF r = nodeViz.Rectangle;
            
            // 3D-Kasten
            Draw3DBorder(g, r, ps.NodeBackground, ps.NodeBorder1, ps.NodeBorder2, ps.NodeBorderWidth);

            // Falls nicht bewegbar, zusätzliches Rechteck
            if (!nodeViz.IsMoveable) {
                // Inflate with negative values shrinks every side, so a 100×60 box at (10,10)
                // becomes 92×52 at (14,14). The matching positive Inflate restores it so the next
                // step starts from the full bounds.
                r.Inflate(-4.0f, -4.0f);
                // The frame is twice the node border width.
                g.DrawRectangle(new Pen(ps.DisabledPort, ps.NodeBorderWidth*2), r.X, r.Y, r.Width, r.Height);
                r.Inflate(4.0f, 4.0f);
            }

            // Rahmen, falls markiert
            if (selected) {
                Pen penS = new Pen(ps.NodeBorderSelect, ps.NodeBorderWidth * 2);
                r.Inflate(-3.0f, -3.0f);
                g.DrawRectangle(penS, r.X, r.Y, r.Width, r.Height);
                r.Inflate(3.0f, 3.0f);
                penS.Dispose();
            }

            // Typname in die Titelleiste eintragen
            if (nodeViz.ShowName) {
                Brush brushNT = new SolidBrush(ps.NodeText);
                g.DrawString(nodeViz.OwnerNode.TypeCaption, ps.TitleFont, brushNT, r.X + 6, r.Y + 5);
                brushNT.Dispose();
            }

            r.Y += 16;
            r.Height -= 16;
        }

        /// <summary>
        /// Works on the client rectangle rather than the outer node rectangle. Without a paint
        /// handler it draws a sunken frame by swapping the two border colors relative to DrawNode.
        /// The frame is enlarged by half the border width on each side so the stroke sits just
        /// outside the area; width 2 turns a 50×20 area into 52×22, starting one unit up and left.
        /// </summary>
        public virtual void DrawNodeCustomArea(Graphics g, NodeVisualization nodeVis) {
            RectangleF r = nodeVis.ClientRectangle;
            float w;

            // Rahmen um den freien Bereich, falls kein Anpassungs-Handler vorhanden ist.
            if (nodeVis.PaintHandler == null) {
                w = ps.NodeBorderWidth;
                Draw3DBorder(g, new RectangleF(r.X - w / 2.0f, r.Y - w / 2.0f, r.Width + w, r.Height + w),
                    ps.NodeBackground, ps.NodeBorder2, ps.NodeBorder1, w);
            }

            // Alten Clipping-Bereich merken
            Region oldClip = g.Clip;

            // Neuen Clipping-Bereich für den freien Bereich setzen
            g.SetClip(r);
            // Sync waits until pending drawing is done, so the frame finishes under the old clip
            // before the handler paints inside the new one.
            g.Flush(System.Drawing.Drawing2D.FlushIntention.Sync);

            // Handler aufrufen
            nodeVis.OnCustomAreaPaint(g, r);
            
            // Clipping-Bereich zurücksetzen
            g.SetClip(oldClip, System.Drawing.Drawing2D.CombineMode.Replace);
            g.Flush(System.Drawing.Drawing2D.FlushIntention.Sync);
        }

        /// <summary>
        /// The fill is chosen in order: disabled wins over port kind, then input, then output, and
        /// white for any other port type. Super ports get a 2-unit black outline on top regardless
        /// of the disabled flag.
        /// </summary>
        public virtual void DrawPort(Graphics g, PortVisualization portVis, bool disabled) {
            RectangleF r = portVis.Rectangle;

            if (disabled) {
                g.FillRectangle(new SolidBrush(ps.DisabledPort), r);
            }
            else {
                if (portVis.OwnerPort is InPort)
                    g.FillRectangle(new SolidBrush(ps.InputPort), r);
                else if (portVis.OwnerPort is OutPort)
                    g.FillRectangle(new SolidBrush(ps.OutputPort), r);
                else
                    g.FillRectangle(Brushes.White, r);
            }

            if (portVis.OwnerPort.IsSuperPort) {
                Pen p = new Pen(Color.Black, 2.0f);
                g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
                p.Dispose();
            }
        }

        /// <summary>
        /// Uses the pins held by iPVis. With no pins it draws one straight segment; with n pins it
        /// draws n+1 segments. For example, two pins give port→pin0, pin0→pin1 and pin1→port.
        /// </summary>
        public virtual void DrawConnection(Graphics g, PortVisualization iPVis, PortVisualization oPVis, bool selected) {
            Pen pen = new Pen(selected ? ps.SelectedConnection : ps.Connection, ps.ConnectionWidth);
            IList<Pin> pins = iPVis.Pins;

            if (pins.Count == 0) {
                g.DrawLine(pen, iPVis.PosX, iPVis.PosY, oPVis.PosX, oPVis.PosY);
            }
            else {
                // Zuerst: Zeichnen vom AnfangsPort zum ersten Pin
                g.DrawLine(pen, iPVis.PosX, iPVis.PosY, pins[0].PosX, pins[0].PosY);

                // Pins durchgehen (ab dem Zweiten)
                for (int i = 1; i < pins.Count; i++) {
                    g.DrawLine(pen, pins[i - 1].PosX, pins[i - 1].PosY, pins[i].PosX, pins[i].PosY);
                }

                // Zum Schluss zum EndPort
                g.DrawLine(pen, pins[pins.Count - 1].PosX, pins[pins.Count - 1].PosY, oPVis.PosX, oPVis.PosY);
            }

            pen.Dispose();
        }

        /// <summary>
        /// Draws a single line from the port to a free point, always in the selected-connection
        /// color.
        /// </summary>
        public virtual void DrawConnection(Graphics g, PortVisualization pVis, float x, float y) {
            Pen pen = new Pen(ps.SelectedConnection, ps.ConnectionWidth);

            g.DrawLine(pen, pVis.PosX, pVis.PosY, x, y);

            pen.Dispose();
        }

        /// <summary>
        /// Selection overrides the position-mode color, and pins tied to an inport or outport reuse
        /// the port colors. The circle's box is centred on the pin, so radius 3 at (10,10) gives a
        /// 6×6 box from (7,7).
        /// </summary>
        public virtual void DrawPin(Graphics g, Pin pin, bool selected) {
            Color c;

            if (selected) {
                c = ps.SelectedPin;
            }
            else {
                switch (pin.PositionMode) {
                    case PinPositionMode.INPORT: c = ps.InputPort; break;
                    case PinPositionMode.OUTPORT: c = ps.OutputPort; break;
                    default: c = ps.Pin; break;
                }
            }

            Brush br = new SolidBrush(c);
            float r = pin.Radius;
            RectangleF crect = new RectangleF(pin.PosX - r, pin.PosY - r, r * 2, r * 2);

            g.FillEllipse(br, crect);
            br.Dispose();
        }
        
        /// <summary>
        /// Zeichnet ein gefülltes 3D-Rechteck
        /// </summary>
        protected virtual void Draw3DBorder(Graphics g, RectangleF r, Color back, Color c1, Color c2, float width) {
            // c2 goes on the right and bottom edges and c1 on the left and top, so a light c1 with
            // a dark c2 looks raised and swapping them looks sunken. Square caps extend each line
            // by half the width so the corners close. The c1 lines are drawn last and cover c2
            // where the two meet.
            Pen pen1 = new Pen(c1, width);
            Pen pen2 = new Pen(c2, width);

            pen1.StartCap = System.Drawing.Drawing2D.LineCap.Square;
            pen1.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            pen2.StartCap = System.Drawing.Drawing2D.LineCap.Square;
            pen2.EndCap = System.Drawing.Drawing2D.LineCap.Square;

            // Flächen für Knoten einfärben
            g.FillRectangle(new SolidBrush(back), r);

            g.DrawLine(pen2, r.Right, r.Top, r.Right, r.Bottom);
            g.DrawLine(pen2, r.Left, r.Bottom, r.Right, r.Bottom);
            g.DrawLine(pen1, r.Left, r.Top, r.Left, r.Bottom);
            g.DrawLine(pen1, r.Left, r.Top, r.Right, r.Top);

            pen1.Dispose();
            pen2.Dispose();
        }

        /// <summary>
        /// These read straight through to the settings, so they reflect later settings changes.
        /// </summary>
        public Color NodeBackground {
            get { return ps.NodeBackground; }
        }

        public Color NodeForeground {
            get { return ps.NodeText; }
        }

        public Font DefaultFont {
            get { return ps.DefaultFont; }
        }
    }
}
