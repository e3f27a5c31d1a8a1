/*
 * Builds the context menus that the default tool shows for nodes, ports, pins and output-port
 * members, and handles creating member nodes by drag and drop. Ordinary menus pair each item with
 * a wrapper tag and an Actions handler. The member menu lists the events, fields, properties and
 * methods of the port's CLR type. Pressing one of its items starts a drag of an
 * ObjectMemberNodeFactory, which is registered in the static creations map. When that factory
 * reports a new node, the code waits for the node to join the graph and then connects the source
 * port to the node's "instance" input.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Core;
using SoltaNor.Model;
using SoltaNor.Ext.Visual;
using SoltaNor.WinApp.Properties;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using SoltaNor.Ext.Objects;

namespace SoltaNor.WinApp.Tools
{
    /// <summary>
    /// Definisce una factory per la creazione dei menu contestuali e dei nodi di interoperabilita' oggetto.
    /// </summary>
    internal class ContextMenuFactory
    {
        #region Preset definitions
        /// <summary>
        /// Builds one clickable menu item; a null image leaves the item without an image. The
        /// overload that takes isChecked also sets the check mark.
        /// </summary>
        private static ToolStripItem CreateTSB(Object tag, String text, Image img, EventHandler eh)
        {
            ToolStripMenuItem e = new ToolStripMenuItem(text);
            if (img != null) e.Image = img;
            e.Tag = tag;
            e.Click += eh;
            return e;
        }
        private static ToolStripItem CreateTSB(Object tag, String text, Image img, EventHandler eh, Boolean isChecked)
        {
            ToolStripMenuItem e = new ToolStripMenuItem(text);
            if (img != null) e.Image = img;
            e.Checked = isChecked;
            e.Tag = tag;
            e.Click += eh;
            return e;
        }
        #endregion

        /// <summary>
        /// Genera un menu relativo ad un nodo specifico dello schema di riferimento. Gestisce internamente gli eventi degli elementi del menu.
        /// </summary>
        public static ContextMenuStrip GenerateNodeMenu(IGraphDocument doc, INode node)
        {            
            // Item order: help, an optional commands submenu, duplicate, isolate, the moveable
            // toggle, delete, an optional viewports submenu, then properties, with separators
            // between the groups.
            ContextMenuStrip cms = new ContextMenuStrip();

            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node), Properties.Resources.NodeMenu_Help, Properties.Resources.img_Help, Actions.Handler_NodeHelp));
            cms.Items.Add(new ToolStripSeparator());
            // The commands submenu is added only when the node has commands. Each entry shows the
            // pair's value as its text and carries the pair's key in its wrapper.
            if (node.Commands.Count > 0)
            {
                ToolStripMenuItem tmp = new ToolStripMenuItem();
                tmp.Text = Properties.Resources.NodeMenu_Commands;
                foreach (KeyValuePair<string, string> kvp in node.Commands)
                {
                    ToolStripMenuItem subTmp = new ToolStripMenuItem();
                    subTmp.Text = kvp.Value;
                    subTmp.Image = Properties.Resources.img_Command;
                    subTmp.Tag = new Actions.NodeWrapper(doc, node, kvp.Key);
                    subTmp.Click += new EventHandler(Actions.Handler_NodeCommand);
                    tmp.DropDownItems.Add(subTmp);
                }
                cms.Items.Add(tmp);
            }
            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node), Resources.NodeMenu_Duplicate, null, Actions.Handler_NodeDuplicate));
            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node), Resources.NodeMenu_Isolate, null, Actions.Handler_NodeIsolate));
            // The label is chosen from the current state, so it names the change a click will
            // make; a moveable node shows the "off" text.
            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node),
                NodeVisualization.GetFrom(node).IsMoveable ? Resources.NodeMenu_Moveable_off : Resources.NodeMenu_Moveable_on,
                null,
                Actions.Handler_NodeMoveable));
            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node), Resources.NodeMenu_Delete, Resources.img_Delete, Actions.Handler_NodeDelete));
            cms.Items.Add(new ToolStripSeparator());
            {
                //VIEWPORTs
                IEnumerable<IExtension<INode>> viewports = node.GetExtensions(typeof(ViewPortExtension));
                ToolStripMenuItem viewportsBranch = new ToolStripMenuItem(Resources.NodeMenu_ViewPorts);
                {
                    foreach (ViewPortExtension vpe in viewports)
                    {
                        // Each extension's icon is resized to 16 by 16 pixels before it is turned
                        // into a bitmap.
                        ToolStripMenuItem viewportBranch = new ToolStripMenuItem(
                                vpe.Caption,
                                new Icon(vpe.Icon, new Size(16, 16)).ToBitmap(),
                                Actions.Handler_NodeViewPort);
                        // The extension itself is the tag that Handler_NodeViewPort reads, and the
                        // check mark mirrors its current visibility.
                        viewportBranch.Tag = vpe;
                        viewportBranch.Checked = vpe.Visible;
                        viewportsBranch.DropDownItems.Add(viewportBranch);
                    }
                    // The viewports submenu and its separator appear only if the node has at least
                    // one viewport extension.
                    if (viewportsBranch.DropDownItems.Count > 0)
                    {
                        cms.Items.Add(viewportsBranch);
                        cms.Items.Add(new ToolStripSeparator());
                    }
                }
            }
            cms.Items.Add(CreateTSB(new Actions.NodeWrapper(doc, node), Resources.Menu_Properties, Resources.img_Properties, Actions.Handler_NodeProperties));            
            return cms;
        }

        /// <summary>
        /// Genera un menu relativo ad un port specifico dello schema di riferimento. Gestisce internamente gli eventi degli elementi del menu.
        /// </summary>
        public static ContextMenuStrip GeneratePortMenu(IGraphDocument doc, IPort p)
        {
            // Fixed menu of three entries: disconnect, a separator, then properties.
            return new ContextMenuStrip()
            {
                Items = { 
                    CreateTSB(new Actions.PortWrapper(doc, p), Resources.PortMenu_Disconnect, null, Actions.Handler_PortDisconnect),
                    new ToolStripSeparator(),
                    CreateTSB(new Actions.PortWrapper(doc, p), Resources.Menu_Properties, Resources.img_Properties, Actions.Handler_PortProperties)    
                }
            };
        }

        /// <summary>
        /// Shared image list, indexed by ClrTools.ImageIndex for each member.
        /// </summary>
        private static readonly ImageList objectsImageList = ClrTools.CreateObjectSymbolList();

        /// <summary>
        /// Genera un menu relativo ad un port specifico dello schema di riferimento, compreso di parametri dinamici. Permette la creazione di nodi di interoperabilita'.
        /// </summary>
        public static ContextMenuStrip GenerateMemberMenu(IGraphDocument doc, OutPort p)
        {
            // Returns an empty menu when the port has no supported type.
            ContextMenuStrip cms = new ContextMenuStrip();

            System.Type t = p.SupportedType;
            if (t != null)
            {
                // Each member kind is sorted on its own, so the groups stay in this order: events,
                // fields, properties, methods.
                FillMenuStrip(doc, p, cms, ClrTools.GetEvents(t));
                FillMenuStrip(doc, p, cms, ClrTools.GetFields(t, false));
                FillMenuStrip(doc, p, cms, ClrTools.GetProperties(t, false));
                FillMenuStrip(doc, p, cms, ClrTools.GetMethods(t, false));
            }
            return cms;
        }

        /// <summary>
        /// Carries everything needed to finish a member-node creation. Node stays null until the
        /// factory reports the node it built.
        /// </summary>
        private class MemberNodeCreationDescriptor
        {
            public MemberInfo Member { get; private set; }
            public IGraphDocument Doc { get; private set; }
            public OutPort Port { get; private set; }
            public INode Node { get; set; }
            public MemberNodeCreationDescriptor(MemberInfo member, IGraphDocument doc, OutPort port)
            {
                Member = member; Doc = doc; Port = port;
            }
        }

        /// <summary>
        /// Creations in progress, keyed by their factory. An entry is added when a drag starts and
        /// removed once its node joins the graph.
        /// </summary>
        private static readonly Dictionary<ICustomNodeFactory, MemberNodeCreationDescriptor> creations =
            new Dictionary<ICustomNodeFactory, MemberNodeCreationDescriptor>();

        /// <summary>
        /// Items are sorted by caption using string.CompareTo, which follows the current culture's
        /// ordering.
        /// </summary>
        private static void FillMenuStrip<T>(IGraphDocument doc, OutPort p, ToolStrip cms, IEnumerable<T> member) where T : MemberInfo
        {
            List<ToolStripMenuItem> toBeSorted = new List<ToolStripMenuItem>();
            foreach (T mem in member)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(
                    ClrTools.GetMemberCaption(mem),
                    objectsImageList.Images[ClrTools.ImageIndex(mem)],
                    MemberMenuItem_Click);
                item.Tag = new MemberNodeCreationDescriptor(mem, doc, p);
                item.MouseDown += MemberMenuItem_MouseDown;
                toBeSorted.Add(item);
            }
            toBeSorted.Sort((mi1, mi2) => mi1.Text.CompareTo(mi2.Text));
            toBeSorted.ForEach(mi => cms.Items.Add(mi));
        }

        private static void MemberMenuItem_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// The creation starts on mouse down rather than on click. The menu is hidden first, then a
        /// drag carrying a new factory begins from the editor control; DoDragDrop does not return
        /// until the drag ends.
        /// </summary>
        private static void MemberMenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            MemberNodeCreationDescriptor desc = (MemberNodeCreationDescriptor)item.Tag;
            ObjectMemberNodeFactory fact = new ObjectMemberNodeFactory(desc.Member);
            // Each press creates a new factory, so every key added here is distinct.
            creations.Add(fact, desc);
            fact.NodeCreated += ObjectMemberNodeFactory_NodeCreated;
            item.Owner.Hide();
            
            desc.Doc.Editor.Control.DoDragDrop(DragAndDropHelper.StartDragAndDrop(fact), DragDropEffects.Move);
        }
        /// <summary>
        /// The node now exists but may not be in the graph yet, so the code records it and
        /// subscribes to ChildAdded to finish the wiring later.
        /// </summary>
        private static void ObjectMemberNodeFactory_NodeCreated(object sender, ObjectMemberNodeFactory.FactoryEventArgs e)
        {
            ObjectMemberNodeFactory fact = (ObjectMemberNodeFactory)sender;
            MemberNodeCreationDescriptor desc = creations[fact];
            desc.Doc.Graph.ChildAdded += Graph_NodeAdded;
            desc.Node = e.Node;
        }
        /// <summary>
        /// Looks for the creation whose recorded node is the child just added. If another node was
        /// added instead, the method returns and leaves the map and the subscription unchanged.
        /// </summary>
        private static void Graph_NodeAdded(object sender, SoltaNor.Model.ChildEventArgs<IGraph, INode> e)
        {
            MemberNodeCreationDescriptor desc = null;
            ICustomNodeFactory fact = null;
            foreach (KeyValuePair<ICustomNodeFactory, MemberNodeCreationDescriptor> kvp in creations)
            {
                if (kvp.Value.Node == e.Child)
                {
                    fact = kvp.Key;
                    desc = kvp.Value;
                    break;
                }
            }
            if (fact == null) return;
            creations.Remove(fact);
            // If the member node has an "instance" input and the source port can connect to it,
            // the two are connected using the type that IsConnectableTo reports.
            InPort inp = (InPort)desc.Node["instance"];
            Type at;
            if (inp != null && desc.Port.IsConnectableTo(inp, out at))
            {
                desc.Port.Connect(inp, at);
            }
            // One subscription is added for each NodeCreated event, so each completed creation
            // removes one.
            desc.Doc.Graph.ChildAdded -= Graph_NodeAdded;
        }
        /// <summary>
        /// Genera un menu relativo ad un pin specifico dello schema di riferimento. Gestisce internamente gli eventi degli elementi del menu.
        /// </summary>
        public static ContextMenuStrip GeneratePinMenu(IGraphDocument doc, Pin pin)
        {
            // Offers only the binding modes the pin is not already using, then a separator and
            // delete.
            ContextMenuStrip cms = new ContextMenuStrip();
            if (pin.PositionMode != PinPositionMode.INPORT) cms.Items.Add(CreateTSB(new Actions.PinWrapper(doc, pin), Resources.PinMenu_BindToInPort, null, Actions.Handler_PinBindToInPort));
            if (pin.PositionMode != PinPositionMode.OUTPORT) cms.Items.Add(CreateTSB(new Actions.PinWrapper(doc, pin), Resources.PinMenu_BindToOutPort, null, Actions.Handler_PinBindToOutPort));
            if (pin.PositionMode != PinPositionMode.ABSOLUTE) cms.Items.Add(CreateTSB(new Actions.PinWrapper(doc, pin), Resources.PinMenu_Unbind, null, Actions.Handler_PinUnbind));
            cms.Items.Add(new ToolStripSeparator());
            cms.Items.Add(CreateTSB(new Actions.PinWrapper(doc, pin), Resources.PinMenu_Delete, Resources.img_Delete, Actions.Handler_PinDelete));
            return cms;
        }
    }
}
