/*
 * Holds the colours, fonts and line sizes used to draw the node graph, and saves and loads them
 * through the persistence property writer and reader. Every property setter stores the value and
 * then raises Changed, with no check whether the value actually differs, so listeners are notified
 * on each assignment. OnStore writes colours as #AARRGGBB hex text via ColorToString, sizes as
 * floats and each font as five prefixed keys via StoreFont. OnRestore reads them back under the
 * same keys through ColorFromString and RestoreFont. A colour or size key missing from the reader
 * leaves the current value, and so the field default, in place.
 */
using System;
using System.Drawing;
using SoltaNor.Persistence;
using System.Globalization;

namespace SoltaNor.Ext.Visual
{
    /// <summary>
    /// Darstellungsparameter der graphischen Visualisierung.
    /// Benachrichtigt Zuhörer, bei jeder Änderung (außer auf Properties)
    /// </summary>
    public class PaintSettings : IStorable
    {
        /// <summary>
        /// Raised after every property assignment, including each one made by OnRestore; handlers
        /// receive this instance as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler Changed;

        private void OnChange()
        {
            // Null when no handler is subscribed; the check avoids a NullReferenceException on a
            // settings object nobody listens to.
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #region --- General ---

        /// <summary>
        /// The general and node defaults come from the current system colours, so a fresh instance
        /// follows the desktop theme until OnRestore overwrites it.
        /// </summary>
        private Color back = SystemColors.Window;
        /// <summary>
        /// Hintergrundfarbe des Kanvas
        /// </summary>
        public Color Background
        {
            get { return back; }
            // Assigning the same colour again still raises Changed.
            set { back = value; OnChange(); }
        }

        private Color fore = SystemColors.WindowText;
        /// <summary>
        /// Vordergrundfarbe des Kanvas
        /// </summary>
        public Color Foreground
        {
            get { return fore; }
            set { fore = value; OnChange(); }
        }

        #endregion

        #region --- Node settings ---

        private Color nodeBorder1 = SystemColors.ControlLightLight;
        /// <summary>
        /// Innere Rahmenfarbe der Knoten (3D-Effekt)
        /// </summary>
        public Color NodeBorder1
        {
            get { return nodeBorder1; }
            set { nodeBorder1 = value; OnChange(); }
        }

        private Color nodeBorder2 = SystemColors.ControlDark;
        /// <summary>
        /// Äußere Rahmenfarbe der Knoten (3D-Effekt)
        /// </summary>
        public Color NodeBorder2
        {
            get { return nodeBorder2; }
            set { nodeBorder2 = value; OnChange(); }
        }

        private Color nodeBorderSelect = SystemColors.Highlight;
        /// <summary>
        /// Rahmenfarbe für selektierte Knoten
        /// </summary>
        public Color NodeBorderSelect
        {
            get { return nodeBorderSelect; }
            set { nodeBorderSelect = value; OnChange(); }
        }

        private Color nodeBack = SystemColors.Control;
        /// <summary>
        /// Hintergrund der Knoten
        /// </summary>
        public Color NodeBackground
        {
            get { return nodeBack; }
            set { nodeBack = value; OnChange(); }
        }

        private Color nodeText = SystemColors.ControlText;
        /// <summary>
        /// Textfarbe des Knotennamens
        /// </summary>
        public Color NodeText
        {
            get { return nodeText; }
            set { nodeText = value; OnChange(); }
        }

        private Color nodeProgressBar = SystemColors.Highlight;
        /// <summary>
        /// Farbe des Fortschrittsbalkens im Knoten
        /// </summary>
        public Color NodeProgressBar
        {
            get { return nodeProgressBar; }
            set { nodeProgressBar = value; OnChange(); }
        }

        private Color nodeShaddow = SystemColors.WindowText;
        /// <summary>
        /// Schattenfarbe der Knoten
        /// </summary>
        public Color NodeShaddow
        {
            get { return nodeShaddow; }
            set { nodeShaddow = value; OnChange(); }
        }
        
        #endregion

        #region --- Port settings ---

        /// <summary>
        /// Port, pin and info defaults are fixed colours rather than system colours; FromArgb with
        /// three arguments gives full alpha 255.
        /// </summary>
        private Color inputPort = Color.FromArgb(0, 192, 0);
        /// <summary>
        /// Farbe der Eingabe-Ports
        /// </summary>
        public Color InputPort
        {
            get { return inputPort; }
            set { inputPort = value; OnChange(); }
        }

        private Color outputPort = Color.FromArgb(0, 0, 192);
        /// <summary>
        /// Farbe der Ausgabe-Ports
        /// </summary>
        public Color OutputPort
        {
            get { return outputPort; }
            set { outputPort = value; OnChange(); }
        }

        private Color disabledPort = SystemColors.ControlDark;
        /// <summary>
        /// Farbe deaktivierter Ports
        /// </summary>
        public Color DisabledPort
        {
            get { return disabledPort; }
            set { disabledPort = value; OnChange(); }
        }

        private Color connection = SystemColors.WindowText;
        /// <summary>
        /// Farbe der Verbindung zwischen Ausgabe- und Eingabe-Port
        /// </summary>
        public Color Connection
        {
            get { return connection; }
            set { connection = value; OnChange(); }
        }

        private Color selectedConnection = SystemColors.Highlight;
        /// <summary>
        /// Farbe der Verbindung für selektierte Ports.
        /// </summary>
        public Color SelectedConnection
        {
            get { return selectedConnection; }
            set { selectedConnection = value; OnChange(); }
        }

        private Color pin = Color.FromArgb(255, 96, 0);
        /// <summary>
        /// Farbe der Pins.
        /// </summary>
        public Color Pin
        {
            get { return pin; }
            set { pin = value; OnChange(); }
        }

        private Color selectedPin = Color.FromArgb(255, 192, 0);
        /// <summary>
        /// Farbe der selektierten Pins.
        /// </summary>
        public Color SelectedPin
        {
            get { return selectedPin; }
            set { selectedPin = value; OnChange(); }
        }

        #endregion

        #region --- Info Settings ---

        private Color info = Color.FromArgb(255, 230, 160);
        /// <summary>
        /// Hintergrundfarbe des InfoFensters
        /// </summary>
        public Color Info
        {
            get { return info; }
            set { info = value; OnChange(); }
        }

        private Color infoText = Color.FromArgb(0, 0, 80);
        /// <summary>
        /// Textfarbe des InfoFensters
        /// </summary>
        public Color InfoText
        {
            get { return infoText; }
            set { infoText = value; OnChange(); }
        }

        /// <summary>
        /// Font sizes are in points, the unit this Font constructor uses by default.
        /// </summary>
        private Font defaultFont = new Font("Tahoma", 7);
        /// <summary>
        /// Standardschrift für alle von PaintSettings bestimmten Anwendungsbereiche.
        /// </summary>
        public Font DefaultFont
        {
            get { return defaultFont; }
            set { defaultFont = value; OnChange(); }
        }

        private Font infoFont = new Font("Tahoma", 8);
        /// <summary>
        /// Schriftart der Überschriften des Infofensters
        /// </summary>
        public Font TitleFont
        {
            get { return titleFont; }
            set { titleFont = value; OnChange(); }
        }

        private Font titleFont = new Font("Tahoma", 8);
        /// <summary>
        /// Schriftart der Info
        /// </summary>
        public Font InfoFont
        {
            get { return infoFont; }
            set { infoFont = value; OnChange(); }
        }

        #endregion

        #region --- Size Settings ---

        /// <summary>
        /// No range is enforced on the sizes; any float, including zero or a negative value, is
        /// stored and announced through Changed.
        /// </summary>
        private float nodeBorderWidth = 1;
        public float NodeBorderWidth
        {
            get { return nodeBorderWidth; }
            set { nodeBorderWidth = value; OnChange(); }
        }

        private float connectionWidth = 3;
        public float ConnectionWidth
        {
            get { return connectionWidth; }
            set { connectionWidth = value; OnChange(); }
        }

        private float portDist = 20f;
        /// <summary>
        /// Abstand zwischen dem Port und seiner Verbindung
        /// </summary>
        public float PortDistance
        {
            get { return portDist; }
            set { portDist = value; OnChange(); }
        }

        #endregion

        #region --- Storable ---

        public void OnStore(IPropertyWriter pw)
        {
            // Keys are fixed strings that OnRestore reads back verbatim; renaming one here without
            // the matching read there loses that value on the next load.
            pw.WriteProperty("Background", ColorToString(Background));
            pw.WriteProperty("Foreground", ColorToString(Foreground));
            pw.WriteProperty("NodeBackground", ColorToString(NodeBackground));
            pw.WriteProperty("NodeText", ColorToString(NodeText));
            pw.WriteProperty("NodeBorder1", ColorToString(NodeBorder1));
            pw.WriteProperty("NodeBorder2", ColorToString(NodeBorder2));
            pw.WriteProperty("NodeBorderSelect", ColorToString(NodeBorderSelect));
            // Sizes are written as floats rather than hex text and come back through
            // ReadPropertyAsSingle.
            pw.WriteProperty("NodeBorderWidth", NodeBorderWidth);
            pw.WriteProperty("NodeProgressBar", ColorToString(NodeProgressBar));
            pw.WriteProperty("NodeShaddow", ColorToString(NodeShaddow));
            // Port colours are stored under the short keys InPort and OutPort, not under their
            // property names.
            pw.WriteProperty("InPort", ColorToString(InputPort));
            pw.WriteProperty("OutPort", ColorToString(OutputPort));
            pw.WriteProperty("DisabledPort", ColorToString(DisabledPort));
            pw.WriteProperty("PortDistance", PortDistance);
            pw.WriteProperty("Connection", ColorToString(Connection));
            pw.WriteProperty("SelectedConnection", ColorToString(SelectedConnection));
            pw.WriteProperty("ConnectionWidth", ConnectionWidth);
            pw.WriteProperty("Pin", ColorToString(Pin));
            pw.WriteProperty("SelectedPin", ColorToString(SelectedPin));
            pw.WriteProperty("Info", ColorToString(Info));
            pw.WriteProperty("InfoText", ColorToString(InfoText));
            // Each font expands into five keys, for example DefaultFont_Family, DefaultFont_Size,
            // DefaultFont_Bold, DefaultFont_Italic and DefaultFont_Underline.
            StoreFont(pw, "DefaultFont", DefaultFont);
            StoreFont(pw, "TitleFont", TitleFont);
            StoreFont(pw, "InfoFont", InfoFont);
        }

        public void OnRestore(IPropertyReader pr)
        {
            // Each value is assigned only when its key exists, so settings saved with fewer keys
            // keep the current value for the rest. The second argument of each read is the
            // reader's fallback, not the field default, and every assignment raises Changed on its
            // own.
            if (pr.ContainsProperty("Background"))
                Background = ColorFromString(pr.ReadPropertyAsString("Background", "#FFFFFFFF"));
            if (pr.ContainsProperty("Foreground"))
                Foreground = ColorFromString(pr.ReadPropertyAsString("Foreground", "#FF000000"));
            if (pr.ContainsProperty("NodeBackground"))
                NodeBackground = ColorFromString(pr.ReadPropertyAsString("NodeBackground", "#FFA0A0A0"));
            if (pr.ContainsProperty("NodeText"))
                NodeText = ColorFromString(pr.ReadPropertyAsString("NodeText", "#FF000000"));
            if (pr.ContainsProperty("NodeBorder1"))
                NodeBorder1 = ColorFromString(pr.ReadPropertyAsString("NodeBorder1", "#FFC0C0C0"));
            if (pr.ContainsProperty("NodeBorder2"))
                NodeBorder2 = ColorFromString(pr.ReadPropertyAsString("NodeBorder2", "#FF707070"));
            if (pr.ContainsProperty("NodeBorderSelect"))
                NodeBorderSelect = ColorFromString(pr.ReadPropertyAsString("NodeBorderSelect", "#FF0000C0"));
            if (pr.ContainsProperty("NodeBorderWidth"))
                NodeBorderWidth = pr.ReadPropertyAsSingle("NodeBorderWidth", 1);
            if (pr.ContainsProperty("NodeProgressBar"))
                NodeProgressBar = ColorFromString(pr.ReadPropertyAsString("NodeProgressBar", "#FF0000C0"));
            if (pr.ContainsProperty("NodeShaddow"))
                NodeShaddow = ColorFromString(pr.ReadPropertyAsString("NodeShaddow", "#FF000000"));
            if (pr.ContainsProperty("InPort"))
                InputPort = ColorFromString(pr.ReadPropertyAsString("InPort", "#FF00C000"));
            if (pr.ContainsProperty("OutPort"))
                OutputPort = ColorFromString(pr.ReadPropertyAsString("OutPort", "#FF0000B0"));
            if (pr.ContainsProperty("DisabledPort"))
                DisabledPort = ColorFromString(pr.ReadPropertyAsString("DisabledPort", "#FF808080"));
            if (pr.ContainsProperty("PortDistance"))
                PortDistance = pr.ReadPropertyAsSingle("PortDistance", 20);
            if (pr.ContainsProperty("Connection"))
                Connection = ColorFromString(pr.ReadPropertyAsString("Connection", "#FF000000"));
            if (pr.ContainsProperty("SelectedConnection"))
                SelectedConnection = ColorFromString(pr.ReadPropertyAsString("SelectedConnection", "#FF4040FF"));
            if (pr.ContainsProperty("ConnectionWidth"))
                ConnectionWidth = pr.ReadPropertyAsSingle("ConnectionWidth", 3);
            if (pr.ContainsProperty("Pin"))
                Pin = ColorFromString(pr.ReadPropertyAsString("Pin", "#FFE00000"));
            if (pr.ContainsProperty("SelectedPin"))
                SelectedPin = ColorFromString(pr.ReadPropertyAsString("SelectedPin", "#FFFF8000"));
            if (pr.ContainsProperty("Info"))
                Info = ColorFromString(pr.ReadPropertyAsString("Info", "#FFFFFFFF"));
            if (pr.ContainsProperty("InfoText"))
                InfoText = ColorFromString(pr.ReadPropertyAsString("InfoText", "#FF000000"));

            // Fonts are assigned unconditionally: RestoreFont returns the current font when keys
            // are missing, so these three lines raise Changed on every restore, even when no font
            // was stored.
            DefaultFont = RestoreFont(pr, "DefaultFont", DefaultFont);
            TitleFont = RestoreFont(pr, "TitleFont", TitleFont);
            InfoFont = RestoreFont(pr, "InfoFont", InfoFont);
        }
        #endregion

        #region --- Helper routines ---

        private static string ColorToString(Color c)
        {
            // Example: Color.FromArgb(0, 192, 0) has A=255, so X2 formatting gives #FF00C000,
            // always nine characters with uppercase hex pairs in A, R, G, B order.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
        }

        private static Color ColorFromString(string c)
        {
            // Any string not exactly nine characters long, null and the empty string included,
            // becomes opaque black instead of an error; the leading character is skipped without
            // being checked.
            if (c == null || c.Length != 9)
                return Color.Black;
            // With #FF00C000, characters 1–2 give A=255, 3–4 R=0, 5–6 G=192 and 7–8 B=0. A pair
            // that is not hex makes int.Parse throw FormatException, which propagates out of
            // OnRestore.
            int a = int.Parse(c.Substring(1, 2), NumberStyles.AllowHexSpecifier);
            int r = int.Parse(c.Substring(3, 2), NumberStyles.AllowHexSpecifier);
            int g = int.Parse(c.Substring(5, 2), NumberStyles.AllowHexSpecifier);
            int b = int.Parse(c.Substring(7, 2), NumberStyles.AllowHexSpecifier);
            return Color.FromArgb(a, r, g, b);
        }

        private static void StoreFont(IPropertyWriter pw, string namePrefix, Font f)
        {
            // Only family name, size and the three style flags are written; strikeout and the size
            // unit are not kept, so a restored font uses the constructor's default point unit.
            pw.WriteProperty(namePrefix + "_Family", f.FontFamily.Name);
            pw.WriteProperty(namePrefix + "_Size", f.Size);
            pw.WriteProperty(namePrefix + "_Bold", f.Bold);
            pw.WriteProperty(namePrefix + "_Italic", f.Italic);
            pw.WriteProperty(namePrefix + "_Underline", f.Underline);
        }

        private static Font RestoreFont(IPropertyReader pr, string namePrefix, Font def)
        {
            // All five keys must be present; a partial set falls back to def as a whole instead of
            // mixing stored and current parts.
            if (pr.ContainsProperty(namePrefix + "_Family")
                && pr.ContainsProperty(namePrefix + "_Size")
                && pr.ContainsProperty(namePrefix + "_Bold")
                && pr.ContainsProperty(namePrefix + "_Italic")
                && pr.ContainsProperty(namePrefix + "_Underline"))
            {
                // The style is ORed from single flags, with the literal 0 converting to an empty
                // FontStyle; for example Bold=true, Italic=false, Underline=true yields Bold |
                // Underline. The def values only serve as the reader's fallbacks, since presence
                // was checked above.
                Font f = new Font(pr.ReadPropertyAsString(namePrefix + "_Family", def.FontFamily.Name),
                    pr.ReadPropertyAsSingle(namePrefix + "_Size", def.Size),
                    (pr.ReadPropertyAsBoolean(namePrefix + "_Bold", def.Bold) ? FontStyle.Bold : 0) |
                    (pr.ReadPropertyAsBoolean(namePrefix + "_Italic", def.Italic) ? FontStyle.Italic : 0) |
                    (pr.ReadPropertyAsBoolean(namePrefix + "_Underline", def.Underline) ? FontStyle.Underline : 0));
                return f;
            }
            else
            {
                // Returns the very instance passed in, so the caller's setter reassigns the
                // existing font.
                return def;
            }
        }

        #endregion
    }
}
