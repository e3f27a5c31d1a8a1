/*
 * Presents a PaintSettings object as a flat set of editable properties, each tagged with a
 * DNCategory of colors, fonts or others. Every getter and setter passes straight through to the
 * wrapped object. The wrapper stores no values, and any change lands on the settings instance
 * handed to the constructor, where other holders of that instance also see it.
 */
using System.Drawing;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.PropertyWrapper
{
    class PSWrapper : AbstractWrapper
    {
        /// <summary>
        /// All properties read and write through this reference, which is fixed at construction.
        /// </summary>
        private readonly PaintSettings ps;

        /// <summary>
        /// No null check is made, so a null ps only fails once a property is first read or written.
        /// </summary>
        public PSWrapper(PaintSettings ps)
        {
            this.ps = ps;
        }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color Background { get { return ps.Background; } set { ps.Background = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color Foreground { get { return ps.Foreground; } set { ps.Foreground = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color Connection { get { return ps.Connection; } set { ps.Connection = value; } }

        /// <summary>
        /// Widths and distances are floats and go under Others rather than Colors.
        /// </summary>
        [DNCategory(DNCategoryTyp.Others)]
        public float ConnectionWidth { get { return ps.ConnectionWidth; } set { ps.ConnectionWidth = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color DisabledPort { get { return ps.DisabledPort; } set { ps.DisabledPort = value; } }

        /// <summary>
        /// From here on some names differ from the wrapped members: InPort and OutPort map to
        /// InputPort and OutputPort, and BorderSelect, ProgressBar and BorderWidth map to their
        /// Node-prefixed counterparts.
        /// </summary>
        [DNCategory(DNCategoryTyp.Colors)]
        public Color InPort { get { return ps.InputPort; } set { ps.InputPort = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color OutPort { get { return ps.OutputPort; } set { ps.OutputPort = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color NodeBackground { get { return ps.NodeBackground; } set { ps.NodeBackground = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color NodeBorder1 { get { return ps.NodeBorder1; } set { ps.NodeBorder1 = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color NodeBorder2 { get { return ps.NodeBorder2; } set { ps.NodeBorder2 = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color BorderSelect { get { return ps.NodeBorderSelect; } set { ps.NodeBorderSelect = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color ProgressBar { get { return ps.NodeProgressBar; } set { ps.NodeProgressBar = value; } }

        [DNCategory(DNCategoryTyp.Others)]
        public float BorderWidth { get { return ps.NodeBorderWidth; } set { ps.NodeBorderWidth = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color NodeShaddow { get { return ps.NodeShaddow; } set { ps.NodeShaddow = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color NodeText { get { return ps.NodeText; } set { ps.NodeText = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color Pin { get { return ps.Pin; } set { ps.Pin = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color Info { get { return ps.Info; } set { ps.Info = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color InfoText { get { return ps.InfoText; } set { ps.InfoText = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color SelectedConnection { get { return ps.SelectedConnection; } set { ps.SelectedConnection = value; } }

        [DNCategory(DNCategoryTyp.Colors)]
        public Color SelectedPin { get { return ps.SelectedPin; } set { ps.SelectedPin = value; } }

        [DNCategory(DNCategoryTyp.Others)]
        public float PortDistance { get { return ps.PortDistance; } set { ps.PortDistance = value; } }
       
        
        /// <summary>
        /// The wrapper never creates or disposes these Font objects; it only passes them between
        /// the caller and ps.
        /// </summary>
        [DNCategory(DNCategoryTyp.Fonts)]
        public Font DefaultFont { get { return ps.DefaultFont; } set { ps.DefaultFont = value; } }

        [DNCategory(DNCategoryTyp.Fonts)]
        public Font TitleFont { get { return ps.TitleFont; } set { ps.TitleFont = value; } }

        [DNCategory(DNCategoryTyp.Fonts)]
        public Font InfoFont { get { return ps.InfoFont; } set { ps.InfoFont = value; } }
    }
}
