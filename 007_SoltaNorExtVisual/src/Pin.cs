/*
 * Represents one bend point of the connection leading into an input port, stored as an offset
 * whose meaning depends on PinPositionMode: an absolute canvas coordinate, or relative to the
 * owning in port, or relative to the out port connected to it. PosX and PosY convert between that
 * offset and canvas coordinates, and PositionMode rewrites the offset so the pin stays put when
 * the mode changes. The constructor and the PosX, PosY and PositionMode setters pass through
 * FlatPosition, which pushes the pin to canvas coordinates of at least 16, and the setters then
 * mark the graph dirty. A new pin registers itself with its in port's visualization through
 * AddPin, and ReadXml and WriteXml persist the offset and mode as attributes of a Pin element.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Drawing;

namespace SoltaNor.Ext.Visual
{
    /// <summary>
    /// Visualisierung eines Pins (Umknickpunkt einer Verbindung).
    /// </summary>
    public class Pin : IXmlSerializable
    {
        /// <summary>
        /// The in port visualization this pin belongs to; fixed for the pin's life and used as the
        /// base in INPORT mode and to reach the connected out port.
        /// </summary>
        private readonly PortVisualization iPVis;
        /// <summary>
        /// Offsets interpreted according to posMode; in ABSOLUTE mode they are plain canvas
        /// coordinates.
        /// </summary>
        private float relPosX;
        private float relPosY;
        private PinPositionMode posMode;

        public Pin(PortVisualization iPVis)
            : this(iPVis, 0, 0)
        { }

        public Pin(PortVisualization iPVis, float posX, float posY)
            : this(iPVis, posX, posY, PinPositionMode.ABSOLUTE)
        { }

        public Pin(PortVisualization iPVis, float posX, float posY, PinPositionMode posMode)
        {
            this.iPVis = iPVis;
            this.relPosX = posX; this.relPosY = posY;
            this.posMode = posMode;
            // Clamping runs before registration, so the pin enters the port's list already at
            // coordinates of at least 16. In OUTPORT mode the in port must already be connected,
            // because the position reads the out port's visualization.
            FlatPosition();
            // AddPin also sets the graph's Dirty flag, so the port must already be attached to a
            // node that belongs to a graph.
            iPVis.AddPin(this);
        }

        /// <summary>
        /// Nah die Maus am Pin?
        /// </summary>
        public bool IsMouseInside(float x, float y)
        {
            float r = Radius;
            // The hit area is the square of side 2 × Radius = 10 centred on the pin, not a circle;
            // RectangleF.Contains includes the left and top edges and excludes the right and
            // bottom ones.
            RectangleF rect = new RectangleF(PosX - r, PosY - r, r * 2, r * 2);
            return rect.Contains(x, y);
        }

        public PointF GetPos()
        {
            return new PointF(PosX, PosY);
        }

        /// <summary>
        /// Radius dieses Pins.
        /// </summary>
        public float Radius
        {
            get { return 5f; }
        }

        /// <summary>
        /// InPort, zu dem dieser Pin gehört.
        /// </summary>
        public PortVisualization InPortVisualization
        {
            get { return iPVis; }
        }

        /// <summary>
        /// OutPort, der mit dem InPort dieses Pins Verbunden ist.
        /// </summary>
        /// <remarks>Schnittstelle einer reinen InPort-Anwendung genügt nicht.</remarks>
        public PortVisualization OutPortVisualization
        {
            // Null when the in port is not connected; OUTPORT mode then throws
            // NullReferenceException in PosX, PosY and PositionMode.
            get { return iPVis.GetConnectedOutPortVisualization(); }
        }

        /// <summary>
        /// X-Position des Pins.
        /// </summary>
        public float PosX
        {
            get
            {
                switch (posMode)
                {
                    case PinPositionMode.ABSOLUTE:
                        return relPosX;
                    // Example: in port X 120 and relPosX −30 give a canvas X of 90.
                    case PinPositionMode.INPORT:
                        return relPosX + iPVis.PosX;
                    case PinPositionMode.OUTPORT:
                        return relPosX + OutPortVisualization.PosX;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (posMode)
                {
                    case PinPositionMode.ABSOLUTE:
                        this.relPosX = value;
                        break;
                    case PinPositionMode.INPORT:
                        // Stores the distance from the base port, so the pin keeps following that
                        // port when it moves later.
                        this.relPosX = value - iPVis.PosX;
                        break;
                    case PinPositionMode.OUTPORT:
                        this.relPosX = value - OutPortVisualization.PosX;
                        break;
                }
                // Clamping after the store can move the pin further than requested; setting X to 5
                // leaves it at 16.
                FlatPosition();
                iPVis.OwnerPort.Parent.Graph.Dirty = true;
            }
        }

        /// <summary>
        /// Y-Position des Pins.
        /// </summary>
        public float PosY
        {
            get
            {
                switch (posMode)
                {
                    case PinPositionMode.ABSOLUTE:
                        return relPosY;
                    case PinPositionMode.INPORT:
                        return relPosY + iPVis.PosY;
                    case PinPositionMode.OUTPORT:
                        return relPosY + OutPortVisualization.PosY;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (posMode)
                {
                    case PinPositionMode.ABSOLUTE:
                        this.relPosY = value;
                        break;
                    case PinPositionMode.INPORT:
                        this.relPosY = value - iPVis.PosY;
                        break;
                    case PinPositionMode.OUTPORT:
                        this.relPosY = value - OutPortVisualization.PosY;
                        break;
                }
                FlatPosition();
                iPVis.OwnerPort.Parent.Graph.Dirty = true;
            }
        }

        /// <summary>
        /// Modus der Positionsangabe.
        /// </summary>
        public PinPositionMode PositionMode
        {
            get { return posMode; }
            set
            {
                // Converts the offset from the old base to the new one so the canvas position is
                // unchanged. Example: INPORT to OUTPORT with in port X 100, out port X 40 and
                // relPosX 5 (canvas 105) adds 100 − 40 to get 65, and 40 + 65 is again 105.
                // Choosing the current mode matches no inner case and leaves the offset as it is.
                switch (posMode)
                {
                    case PinPositionMode.ABSOLUTE:
                        switch (value)
                        {
                            case PinPositionMode.INPORT:
                                this.relPosX -= iPVis.PosX;
                                this.relPosY -= iPVis.PosY;
                                break;
                            case PinPositionMode.OUTPORT:
                                this.relPosX -= OutPortVisualization.PosX;
                                this.relPosY -= OutPortVisualization.PosY;
                                break;
                        }
                        break;
                    case PinPositionMode.INPORT:
                        switch (value)
                        {
                            case PinPositionMode.ABSOLUTE:
                                this.relPosX += iPVis.PosX;
                                this.relPosY += iPVis.PosY;
                                break;
                            case PinPositionMode.OUTPORT:
                                this.relPosX += iPVis.PosX - OutPortVisualization.PosX;
                                this.relPosY += iPVis.PosY - OutPortVisualization.PosY;
                                break;
                        }
                        break;
                    case PinPositionMode.OUTPORT:
                        switch (value)
                        {
                            case PinPositionMode.ABSOLUTE:
                                this.relPosX += OutPortVisualization.PosX;
                                this.relPosY += OutPortVisualization.PosY;
                                break;
                            case PinPositionMode.INPORT:
                                this.relPosX += OutPortVisualization.PosX - iPVis.PosX;
                                this.relPosY += OutPortVisualization.PosY - iPVis.PosY;
                                break;
                        }
                        break;
                }
                posMode = value;
                FlatPosition();
                iPVis.OwnerPort.Parent.Graph.Dirty = true;
            }
        }

        /// <summary>
        /// Relative X-Entfernung zum Basis-Port.
        /// </summary>
        public float RelPosX
        {
            // Raw offset access; unlike PosX and PosY these setters neither clamp to 16 nor mark
            // the graph dirty.
            get { return relPosX; }
            set { relPosX = value; }
        }

        /// <summary>
        /// Relative Y-Entfernung zum Basis-Port.
        /// </summary>
        public float RelPosY
        {
            get { return relPosY; }
            set { relPosY = value; }
        }

        /// <summary>
        /// Stellt sicher, dass der angezeigte Umknickpunkt mindestens
        /// bei den Koordinaten 16 liegt.
        /// </summary>
        private void FlatPosition()
        {
            // Example: INPORT mode with in port X 10 and relPosX −2 gives X 8, so relPosX grows by
            // 8 to 6 and X becomes 16. The shift goes into the offset, so it works the same way in
            // every mode.
            float x = PosX;
            if (x < 16)
            {
                this.relPosX += 16 - x;
            }
            float y = PosY;
            if (y < 16)
            {
                this.relPosY += 16 - y;
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Moves forward to the next Pin element in the stream; if none follows, the pin keeps
            // the values its constructor gave it.
            if (reader.ReadToFollowing("Pin"))
            {
                reader.MoveToAttribute("relPosX");
                // Fields are assigned directly, so loading neither clamps to 16 nor marks the
                // graph dirty. Enum.Parse accepts the name WriteXml wrote and throws on an unknown
                // one.
                this.relPosX = reader.ReadContentAsFloat();
                reader.MoveToAttribute("relPosY");
                this.relPosY = reader.ReadContentAsFloat();
                reader.MoveToAttribute("posMode");
                this.posMode = (PinPositionMode)Enum.Parse(typeof(PinPositionMode),
                            reader.ReadContentAsString());
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Pin");
            writer.WriteStartAttribute("relPosX");
            writer.WriteValue(relPosX);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("relPosY");
            writer.WriteValue(relPosY);
            writer.WriteEndAttribute();
            // The mode is written by its enum name, such as INPORT, which ReadXml turns back into
            // the value.
            writer.WriteAttributeString("posMode", Enum.GetName(typeof(PinPositionMode), posMode));
            writer.WriteEndElement();
        }
    }
}
