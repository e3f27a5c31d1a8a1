/*
 * Attaches drawing data to a model port as an extension: a position relative to its node's
 * visualization, a side orientation, a sort index and, for input ports only, the list of bend pins
 * of the incoming connection. GetFrom fetches the extension or creates and attaches a new one.
 * AfterAttaching binds the port and, for an InPort, creates the pin list and subscribes to
 * connection changes so the pins are cleared when the reported count is zero. Canvas coordinates
 * are the node visualization's position plus the relative offset, and pin edits and offset changes
 * mark the owning graph dirty. Pins are saved as a PinList XML element, which the IStorable
 * methods reach by handing this object to the property writer and reader.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Core;
using SoltaNor.Model;
using System.Drawing;
using System.Xml.Schema;
using System.Xml;
using System.Xml.Serialization;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Visual
{
    /// <summary>
    /// Graphische Repräsentation eines Ports.
    /// </summary>
    public class PortVisualization : IExtension<IPort>, IStorable, IXmlSerializable
    {
        /// <summary>
        /// ID dieser Erweiterung (ExtensionsID) für die graphische Repräsentation
        /// der InPorts und OutPorts. 
        /// </summary>
        public const string EXT_ID = "DNVisual:VisualPort";

        /// <summary>
        /// Erhält die graphische Repräsentation von port. Ist noch keine graphische
        /// Repräsentation vorhanden, wird sie erzeugt (gemäß des Verhaltens von 
        /// ExtensibleObject).
        /// </summary>
        public static PortVisualization GetFrom(IPort port)
        {
            // Creating on demand means a port without visualization still yields an instance; an
            // existing extension of another type yields null through the as cast.
            if (port.HasExtension(EXT_ID))
            {
                return port.GetExtension(EXT_ID) as PortVisualization;
            }
            else
            {
                PortVisualization p = new PortVisualization();
                port.AttachExtension(p);
                return p;
            }
        }

        private IPort port;
        private NodeVisualization nodeVis;
        /// <summary>
        /// Ports made with the parameterless constructor sit on the LEFT side with sort index 0.
        /// </summary>
        private PortOrientation orientation = PortOrientation.LEFT;
        private float posX;
        private float posY;
        private int sortIndex;
        /// <summary>
        /// Null for out ports, before attaching and after detaching; only AfterAttaching on an
        /// InPort creates the list.
        /// </summary>
        private List<Pin> pins;

        public PortVisualization(PortOrientation orientation, int sortIndex = 0)
        {
            this.orientation = orientation;
            this.sortIndex = sortIndex;
        }

        public PortVisualization()
        {
        }

        /// <summary>
        /// Ausrichtung zum Port.
        /// </summary>
        public PortOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        /// <summary>
        /// Sortierindex.
        /// </summary>
        public int SortIndex
        {
            get { return sortIndex; }
            set { sortIndex = value; }
        }

        public bool IsMouseInside(float x, float y)
        {
            return Rectangle.Contains(x, y);
        }

        public RectangleF Rectangle
        {
            get
            {
                float r = Radius;
                return new RectangleF(PosX - r, PosY - r, r * 2, r * 2);
            }
        }

        public Pin GetPin(int index)
        {
            // No index check here; an out-of-range index throws from the List indexer, and on an
            // out port the null list throws NullReferenceException.
            return pins[index];
        }

        public void AddPin(Pin pin)
        {
            pins.Add(pin);
            // Requires an attached port whose parent node belongs to a graph.
            port.Parent.Graph.Dirty = true;
        }

        public void RemovePin(Pin pin)
        {
            pins.Remove(pin);
            port.Parent.Graph.Dirty = true;
        }

        public void RemoveAllPins()
        {
            pins.Clear();
            port.Parent.Graph.Dirty = true;
        }

        public Pin GetPinByMouse(float x, float y)
        {
            // Returns the first pin in list order whose 10×10 hit square contains the point, or
            // null when none does.
            foreach (Pin p in pins)
            {
                if (p.IsMouseInside(x, y))
                {
                    return p;
                }
            }
            return null;
        }

        public PortVisualization GetConnectedOutPortVisualization()
        {
            // Returns null for out ports and for unconnected in ports; otherwise the cast throws
            // if the out port's extension under EXT_ID is not a PortVisualization.
            if (this.port is InPort)
            {
                InPort ip = (InPort)this.port;
                if (ip.IsConnected())
                {
                    OutPort op = ip.ConnectedOutPort;
                    return (PortVisualization)op.GetExtension(EXT_ID);
                }
            }
            return null;
        }

        public NodeVisualization NodeVisualization
        {
            get
            {
                // Looked up once from the parent node and cached; AfterDetaching clears the cache.
                if (nodeVis == null)
                {
                    nodeVis = (NodeVisualization)port.Parent.GetExtension(
                        "DNVisual:VisualNode");
                }
                return nodeVis;
            }
        }

        public IPort OwnerPort
        {
            get
            {
                return port;
            }
        }

        /// <summary>
        /// Relatieve X-Koordinate, relativ zu den Koodinaten des Knoten 
        /// (NodeVisualization).
        /// </summary>
        public float RelPosX
        {
            get { return posX; }
            set
            {
                // Dirty is set only on a real change and only when the port has a node that
                // belongs to a graph.
                if (posX != value)
                {
                    this.posX = value;
                    if (this.port.Parent != null && this.port.Parent.Graph != null)
                    {
                        this.port.Parent.Graph.Dirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Relatieve Y-Koordinate, relativ zu den Koodinaten des Knoten 
        /// (NodeVisualization).
        /// </summary>
        public float RelPosY
        {
            get { return posY; }
            set
            {
                if (posY != value)
                {
                    this.posY = value;
                    if (this.port.Parent != null && this.port.Parent.Graph != null)
                    {
                        this.port.Parent.Graph.Dirty = true;
                    }
                }
            }
        }

        /// <summary>
        /// X-Koordinate.
        /// </summary>
        public float PosX
        {
            // Example: node at X 200 and RelPosX −4 give canvas X 196.
            get { return NodeVisualization.PosX + posX; }
        }

        /// <summary>
        /// Y-Koordinate.
        /// </summary>
        public float PosY
        {
            get { return NodeVisualization.PosY + posY; }
        }

        public float Radius
        {
            get
            { return 4; }
        }

        /// <summary>
        /// Anzahl der Pins/Knickpunkte der eingehenden Verbindung.
        /// Setzt voraus, dass dieser Port ein InPort ist.
        /// </summary>
        public int PinCount
        {
            get
            {
                // An out port never gets a list, so this throws instead of reporting 0.
                if (pins == null)
                    throw new InvalidOperationException("Nur InPorts haben Pins.");
                return pins.Count;
            }
        }

        /// <summary>
        /// Liste der Pins
        /// </summary>
        public IList<Pin> Pins
        {
            get
            {
                if (pins == null)
                {
                    // Out ports get a fresh empty list; in ports get a read-only wrapper, so pins
                    // change only through AddPin, RemovePin and RemoveAllPins.
                    return new List<Pin>();
                }
                else
                {
                    return pins.AsReadOnly();
                }
            }
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (port is InPort)
            {
                if (reader.ReadToFollowing("PinList"))
                {
                    reader.MoveToAttribute("count");
                    int c = reader.ReadContentAsInt();
                    for (int i = 0; i < c; i++)
                    {
                        // Each new Pin(this) adds itself through AddPin and then reads the next
                        // Pin element into its fields; pins already in the list stay and the
                        // restored ones are appended.
                        Pin p = new Pin(this);
                        p.ReadXml(reader);
                    }
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (port is InPort)
            {
                writer.WriteStartElement("PinList");
                writer.WriteAttributeString("count", pins.Count.ToString());
                foreach (Pin p in pins)
                {
                    p.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
        }

        #endregion

        #region IExtension<Port> Members

        public string Id
        {
            get { return EXT_ID; }
        }

        public void AfterAttaching(IPort g)
        {
            this.port = g;
            if (g is InPort)
            {
                this.pins = new List<Pin>();
                g.ConnectionChange += new ConnectionChangedHandler(p_ConnectionChange);
            }
        }

        private void p_ConnectionChange(IPort changedPort, int count)
        {
            // Only a count of zero clears the pins, and this path does not mark the graph dirty.
            if (count == 0 && pins != null)
            {
                pins.Clear();
            }
        }

        public void AfterDetaching(IPort p)
        {
            if (p is InPort)
            {
                // A new delegate instance still removes the earlier subscription, because
                // delegates compare equal by target and method.
                p.ConnectionChange -= new ConnectionChangedHandler(p_ConnectionChange);
            }
            // Afterwards the instance holds no port, so members that reach the port throw until it
            // is attached again.
            this.port = null;
            this.nodeVis = null;
            this.pins = null;
        }

        #endregion

        #region IStorable Members

        public void OnStore(IPropertyWriter pw)
        {
            pw.WritePropertyObject("pins", this);
        }

        public void OnRestore(IPropertyReader pr)
        {
            pr.ReadPropertyAsObject("pins", this);
        }

        public void AfterRestoring()
        {
        }

        public bool IsUsingStorage
        {
            get
            {
                // Only in ports with at least one pin report that they need storing.
                return pins != null && pins.Count > 0;
            }
        }

        #endregion
    }
}
