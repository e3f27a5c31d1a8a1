using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;

namespace SoltaNor.Ext.Objects {
    /// <summary>
    /// Rudimentäre, abstrakte Basisklasse für Knoten, die einen Wrapper um
    /// ein Metadatum oder eine CLR-Instant realisieren.
    /// </summary>
    /// <remarks>
    /// Wird von <see cref="NAbstractMethodBase">NAbstractMethodBase</see>
    /// abgeleitet.
    /// </remarks>
    public abstract class NWrapperBase : VisualNode {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        protected NWrapperBase()
            : base(true, true) {
            // Init runs from this constructor, so overrides execute before any subclass
            // constructor body or field initializer has run.
            Init();
        }


        /// <summary>
        /// Unterklassen müssen diese Methode implementieren. Sie sollte die
        /// Ports des Knotens erzeugen, so wie dies von Unterklasse benötigt
        /// wird.
        /// </summary>
        protected abstract void InitPorts();

        /// <summary>
        /// Unterklassen müssen diese Methode implementieren. Sie liefert die
        /// erste darzustellende Textzeile. <br/>
        /// </summary>
        protected abstract String GetTextLine1();

        /// <summary>
        /// Unterklassen müssen diese Methode implementieren. Sie liefert die
        /// zweite darzustellende Textzeile.
        /// </summary>
        protected abstract String GetTextLine2();


        /// <summary>
        /// Initialisiert die Wrapper-Klasse: Sie fügt die benötigten Ports und
        /// Reaktions-Befehle hinzu. Wird vom Konstruktor aufgerufen.
        /// </summary>
        protected virtual void Init() {
            // Attached before any port exists so that in-port values can be persisted and restored
            // with the diagram.
            AttachExtension(new InPortPersistenceExt());
            AddCommand("Ausführen", "work");
        }


        /// <summary>
        /// Standard-Reaktions-Befehl.
        /// </summary>
        public override void OnDefaultCommand() {
            OnCommand("work");
        }

        /// <summary>
        /// Reaktion auf ein Befehls-Ereignis.
        /// </summary>
        /// <param name="command">Der ausgelösste Befehl.</param>
        public override void OnCommand(String command) {
            if ("work".Equals(command)) {
                Activate();
            }
        }

        /// <summary>
        /// Initialisiert die visuelle Repräsentation dieses Knotens.
        /// </summary>
        protected override void InitVisualization(NodeVisualization nVis) {
            // The base setup must run first; the port visualizations below are attached to a node
            // visualization it prepares.
            base.InitVisualization(nVis);

            // Statt des Namens soll das Objektsymbol angezeigt werden
            nVis.ShowName = false;

            // Ports anordnen ...
            ConfigPortVisualizations();

            // ... und die Knotengröße setzen
            nVis.ClientHeight = lineHeight1 + lineHeight2 + 4;
            // Width is recomputed from both text lines and symbols, so a longer method or code
            // name widens the node.
            nVis.ClientWidth = GetMaxClientWidth();
        }


        /// <summary>
        /// Diese Methode muss von Unterklassen aufgerufen werden, wenn sich die
        /// Anzahl der Ports ändert.
        /// </summary>
        protected void UpdatePortPositions() {
            // Before the node has a visualization there is nothing to lay out, so port changes are
            // picked up later by InitVisualization.
            NodeVisualization nVis = NodeVisualization;
            if (nVis == null)
                return;

            // Width is set before the ports are arranged, so right-side ports land on the new
            // edge.
            nVis.ClientWidth = GetMaxClientWidth();
            ConfigPortVisualizations();
            nVis.ArrangePorts();
            nVis.RepaintNode();
        }

        private void ConfigPortVisualizations() {
            // InPorts ...
            foreach (InPort iP in InPorts) {
                ConfigPortVisualization(iP);
            }
            // und OutPorts anordnen: Je nachdem, ob es sich um ControlPorts handelt
            // werden sie oben befestigt ...
            foreach (OutPort oP in OutPorts) {
                ConfigPortVisualization(oP);
            }
        }

        private static void ConfigPortVisualization(InPort iP) {
            PortVisualization portVis;
            // A port that already has a visualization keeps it and only its orientation is reset,
            // so repeated layout calls never stack extensions.
            if (iP.HasExtension("DNVisual:VisualPort")) {
                portVis = (PortVisualization)iP.GetExtension("DNVisual:VisualPort");
            } else {
                portVis = new PortVisualization();
                iP.AttachExtension(portVis);
            }
            // Only the trigger ports sit on top; every data input goes on the left side.
            portVis.Orientation = iP.Name.Equals("trigger") || iP.Name.Equals("triggerIn")
                ? PortOrientation.TOP
                : PortOrientation.LEFT;
        }

        private static void ConfigPortVisualization(OutPort oP) {
            PortVisualization portVis;
            if (oP.HasExtension("DNVisual:VisualPort")) {
                portVis = (PortVisualization)oP.GetExtension("DNVisual:VisualPort");
            } else {
                portVis = new PortVisualization(); // ... oder sie werden auf
                // der rechten Seite dargestellt
                oP.AttachExtension(portVis);
            }
            // Output triggers go on top as well; all other outputs go on the right side.
            portVis.Orientation = oP.Name.Equals("trigger") || oP.Name.Equals("triggerOut")
                ? PortOrientation.TOP
                : PortOrientation.RIGHT;
        }


        /// <summary>
        /// Liefert das Symbol welches das Interaktions-Symbol 1 repräsentiert.
        /// Standardmäßig wird hier ein Symbol für Klassen zurückgeliefert. Dies
        /// muss von Unterklassen überschrieben werden, wenn
        /// <see cref="PaintCustomArea">PaintCustomArea</see> wiederum
        /// überschrieben wird.
        /// </summary>
        protected virtual Image GetInteractionSymbol1() {
            // The shared image list is keyed by name; a key that is missing yields null, and the
            // painting and width code then simply skip the symbol.
            return imgList.Images["Class"];
        }

        /// <summary>
        /// Liefert das Symbol welches das Interaktions-Symbol 2 repräsentiert.
        /// Standardmäßig wird hier <c>null</c>, also kein Symbol, zurückgeliefert.
        /// Dies muss von Unterklassen überschrieben werden, wenn
        /// <see cref="PaintCustomArea">PaintCustomArea</see> wiederum
        /// überschrieben wird.
        /// </summary>
        protected virtual Image GetInteractionSymbol2() {
            return null;
        }


        /// <summary>
        /// Zeichnet die mehrzeilige Beschreibung.
        /// </summary>
        protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp) {
            // Layout: line 1 at the top left, then line 2 one pixel lower, offset to the right by
            // any symbols.
            g.FillRectangle(pp.NodeBackgroundBrush, area);
            Image symbol1 = GetInteractionSymbol1();
            Image symbol2 = GetInteractionSymbol2();
            float x = area.Left + 2;
            float y = area.Top + 2;
            g.DrawString(GetTextLine1(), fontLine1, pp.NodeShaddowBrush, x, y);
            // Line 2 starts lineHeight1 (13) below line 1, which is why the client height is 13 +
            // 15 + 4.
            y = (y + lineHeight1);
            if (symbol1 != null) {
                g.DrawImage(symbol1, x, y);
                x = (x + symbol1.Width + 1);
            }
            if (symbol2 != null) {
                g.DrawImage(symbol2, x, y);
                x = (x + symbol2.Width);
            }
            // The extra pixel lowers the second line's text slightly against the symbol row.
            y++;
            g.DrawString(GetTextLine2(), fontLine2, pp.NodeForegroundBrush, x, y);
        }


        /// <summary>
        /// Liefert die maximale Breite, die die Beschreibung im Knoten einnehmen
        /// kann.
        /// </summary>
        protected float GetMaxClientWidth() {
            Image symbol1 = GetInteractionSymbol1();
            Image symbol2 = GetInteractionSymbol2();
            // Starting at 6 leaves the 2-pixel left inset plus some right margin.
            float width1 = 6;
            float width2 = 6;
            if (symbol1 != null)
                width2 += symbol1.Width + 1;
            if (symbol2 != null)
                width2 += symbol2.Width + 1;
            // Measuring on the shared bitmap avoids needing a window handle; the Graphics object
            // is disposed, the bitmap is kept.
            using (Graphics g = Graphics.FromImage(testBmp)) {
                String line1 = GetTextLine1();
                String line2 = GetTextLine2();
                if (!String.IsNullOrEmpty(line1)) {
                    width1 += g.MeasureString(line1, fontLine1).Width;
                }
                if (!String.IsNullOrEmpty(line2)) {
                    width2 += g.MeasureString(line2, fontLine2).Width;
                }
            }
            // The node is never narrower than 64, even with empty text and no symbols.
            return Math.Max(Math.Max(width1, width2), 64);
        }
        #region Fields
        /// <summary>
        /// Wird hier fürs Zeichnen bereitgehalten.
        /// </summary>
        protected static readonly ImageList imgList = ClrTools.CreateObjectSymbolList();

        /// <summary>
        /// Schriftart für die erste Textzeile
        /// </summary>
        protected static readonly Font fontLine1 = new Font("Tahoma", 7);

        /// <summary>
        /// Schriftart für die zweite Textzeile
        /// </summary>
        protected static readonly Font fontLine2 = new Font("Tahoma", 8);

        /// <summary>
        /// Höhe der ersten Zeile.
        /// </summary>
        protected static readonly float lineHeight1 = 13;

        /// <summary>
        /// Höhe der zweiten Zeile.
        /// </summary>
        protected static readonly float lineHeight2 = 15;

        /// <summary>
        /// Wird hier bereitgehalten, damit beim Ausmessen der Textbreite
        /// nicht jedes Mal ein neues Bitmap erstellt werden muss ...
        /// </summary>
        protected static readonly Bitmap testBmp =
            new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        #endregion
    }
}
