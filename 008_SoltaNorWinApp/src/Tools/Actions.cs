/*
 * Static click handlers for the editor's context menus, plus small wrapper types that carry the
 * target of each menu item. A menu builder stores a wrapper holding the document and a node, port
 * or pin in an item's Tag. When the item fires, the handler uses GetTypedTag to get that wrapper
 * back from the sender, does nothing if the tag is missing or of another type, and otherwise acts
 * on the wrapped object. Handlers that move nodes or change a pin's binding finish by asking the
 * document's editor painter to repaint, passing true.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.WinApp.Tools
{
    /// <summary>
    /// Contiene i gestori degli eventi lanciati dai menu contestauli.
    /// </summary>
    internal class Actions
    {
        #region Life-Cycle Management

        /// <summary>
        /// Base tag type that keeps the document an action applies to. Handlers use it to reach the
        /// document's editor, painter and event methods without needing any other state.
        /// </summary>
        internal class DocWrapper
        {
            public readonly IGraphDocument doc;
            public DocWrapper(IGraphDocument doc)
            {
                this.doc = doc;
            }
        }
        /// <summary>
        /// Tag for node items. cmdCode is null for ordinary actions, and holds the command key for
        /// items built from the node's Commands collection.
        /// </summary>
        internal class NodeWrapper : DocWrapper
        {
            public readonly INode node;
            public readonly string cmdCode;
            public NodeWrapper(IGraphDocument doc, INode node) : base(doc) 
            {
                this.node = node;
                this.cmdCode = null;
            }
            /// <summary>
            /// Used for command items, so Handler_NodeCommand can pass the chosen key back to the
            /// node.
            /// </summary>
            public NodeWrapper(IGraphDocument doc, INode node, string cmdCode)
                : base(doc)
            {
                this.node = node;
                this.cmdCode = cmdCode;
            }
        }
        /// <summary>
        /// Tag for port actions. The port may be an InPort or an OutPort, and
        /// Handler_PortDisconnect branches on which one it is.
        /// </summary>
        internal class PortWrapper : DocWrapper
        {
            public readonly IPort port;
            public PortWrapper(IGraphDocument doc, IPort port) : base(doc) 
            {
                this.port = port;
            }
        }
        /// <summary>
        /// Tag for pin actions. It gives the handlers both the pin and the document whose editor
        /// must repaint after a change.
        /// </summary>
        internal class PinWrapper : DocWrapper
        {
            public readonly Pin pin;
            public PinWrapper(IGraphDocument doc, Pin pin) : base(doc)
            {
                this.pin = pin;
            }
        }
        /// <summary>
        /// Plain holder for a tag, so code can call a handler with a sender that is not a Windows
        /// Forms object. GetTypedTag reads its Tag the same way it reads a control's Tag.
        /// </summary>
        internal class ActionSender
        {
            private readonly Object tag;
            public ActionSender(Object tag)
            {
                this.tag = tag;
            }
            public Object Tag { get { return tag; } }
        }
        #endregion

        #region Static Routines
        /// <summary>
        /// Reads the Tag from any supported sender kind and casts it with 'as'. A null sender, a
        /// sender of another kind, or a tag of a different type all give null rather than an
        /// exception. The checks run in order, with ActionSender first, and the first kind that
        /// matches wins.
        /// </summary>
        public static T GetTypedTag<T>(Object sender) where T : class
        {            
            if (sender is ActionSender) return (sender as ActionSender).Tag as T;
            if (sender is System.Windows.Forms.Control) return (sender as System.Windows.Forms.Control).Tag as T;
            if (sender is System.Windows.Forms.ToolStripItem) return (sender as System.Windows.Forms.ToolStripItem).Tag as T;
            if (sender is System.Windows.Forms.ToolBarButton) return (sender as System.Windows.Forms.ToolBarButton).Tag as T;
            if (sender is System.Windows.Forms.Menu) return (sender as System.Windows.Forms.Menu).Tag as T;
            return null;
        }

        #endregion

        #region NodeWrapper Event-Handlers

        /// <summary>
        /// Forwards to the document's node help event with the wrapped node; the document decides
        /// what happens next.
        /// </summary>
        public static void Handler_NodeHelp(Object sender, EventArgs e) 
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                n.doc.OnNodeHelp(new EditorNodeEventArgs(n.node));
            }
        }

        /// <summary>
        /// Runs the node command whose key was stored in the wrapper when the menu was built.
        /// </summary>
        public static void Handler_NodeCommand(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                n.node.OnCommand(n.cmdCode);
            }
        }

        /// <summary>
        /// Places a copy of the node directly below the original and rewires the copy's inputs to
        /// the same sources. Example: an original at (100, 50) with an outer height of 60 puts the
        /// copy at (100, 130), since 50 + 60 + 20 = 130.
        /// </summary>
        public static void Handler_NodeDuplicate (Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            NodeVisualization parentViz = NodeVisualization.GetFrom(n.node);
            System.Drawing.RectangleF parentRect = parentViz.OuterRectangle;
            if (n != null)
            {
                INode newNode = n.node.Duplicate();
                NodeVisualization newNodeViz = NodeVisualization.GetFrom (newNode);
                // The copy is positioned before it is added to the graph, so it already has its
                // place when it joins.
                newNodeViz.PosX = parentViz.PosX;
                newNodeViz.PosY = parentViz.PosY + parentRect.Height + 20;
                n.node.Graph.Children.Add(newNode);
                bool dependencyFound = false;
                foreach(InPort parentInPort in n.node.GetChildrenByType <InPort> ())
                {
                    if (parentInPort.IsConnected())
                    {
                        // Ports are matched by name: the copy's port with the same name is taken
                        // as an InPort and connected to the same OutPort with the same data type.
                        InPort newNodeInPort = (InPort)newNode[parentInPort.Name];
                        newNodeInPort.Connect(parentInPort.ConnectedOutPort, parentInPort.SupportedDataType);
                        dependencyFound = true;
                    }
                }
                // Activate is called only when none of the original's inputs was connected; a copy
                // that received at least one connection skips this call.
                if (!dependencyFound) newNode.Activate();
            }
        }

		public static void Handler_NodeIsolate(Object sender, EventArgs e)
		{
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                n.node.Isolate();
            }
		}

        /// <summary>
        /// Toggles whether the default tool may drag this node. The node menu's label names the
        /// opposite of the current state.
        /// </summary>
        public static void Handler_NodeMoveable(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                NodeVisualization nv = NodeVisualization.GetFrom(n.node);
                nv.IsMoveable = ! nv.IsMoveable;
            }
        }

        /// <summary>
        /// Removes the node from its graph before disposing it, so the graph no longer holds a
        /// disposed child.
        /// </summary>
        public static void Handler_NodeDelete(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                INode nd = n.node;
                nd.Graph.Children.Remove (nd);
                nd.Dispose();
            }
        }

        public static void Handler_NodeProperties(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                n.doc.OnNodeProperties(new EditorNodeEventArgs(n.node));
            }
        }

        /// <summary>
        /// Unlike the other node handlers, this one's tag is the viewport extension itself, which
        /// the menu builder sets directly on the item.
        /// </summary>
        public static void Handler_NodeViewPort(Object sender, EventArgs e)
        {
            ViewPortExtension v = GetTypedTag<ViewPortExtension>(sender);
            if (v != null)
            {
                v.Visible = !v.Visible;
            }
        }

        /// <summary>
        /// Moves the node 8 workspace units to the right and repaints at once. The four move
        /// handlers differ only in axis and sign: up subtracts from PosY and down adds to it.
        /// </summary>
        public static void Handler_NodeMoveRight(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                NodeVisualization nv = NodeVisualization.GetFrom(n.node);
                nv.PosX += 8f;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        public static void Handler_NodeMoveLeft(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                NodeVisualization nv = NodeVisualization.GetFrom(n.node);
                nv.PosX -= 8f;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        public static void Handler_NodeMoveUp(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                NodeVisualization nv = NodeVisualization.GetFrom(n.node);
                nv.PosY -= 8f;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        public static void Handler_NodeMoveDown(Object sender, EventArgs e)
        {
            NodeWrapper n = GetTypedTag<NodeWrapper>(sender);
            if (n != null)
            {
                NodeVisualization nv = NodeVisualization.GetFrom(n.node);
                nv.PosY += 8f;
                n.doc.Editor.Painter.Paint(true);
            }
        }
        #endregion

        #region PortWrapper Event-Handlers

        /// <summary>
        /// An InPort is cut from its source with Disconnect, while an OutPort drops every link with
        /// DisconnectAll. Any other port kind does nothing.
        /// </summary>
        public static void Handler_PortDisconnect(Object sender, EventArgs e)
        {
            PortWrapper p = GetTypedTag<PortWrapper>(sender);
            if (p != null)
            {
                if (p.port is InPort)
                {
                    ((InPort)p.port).Disconnect();
                }
                else if (p.port is OutPort)
                {
                    ((OutPort)p.port).DisconnectAll();
                }
            }
        }

        public static void Handler_PortProperties(Object sender, EventArgs e)
        {
            PortWrapper p = GetTypedTag<PortWrapper>(sender);
            if (p != null)
            {
                p.doc.OnPortProperties(new EditorPortEventArgs(p.port));
            }
        }
        #endregion

        #region PinWrapper Event-Handlers

        /// <summary>
        /// Binds the pin's position to the in-port. The three binding handlers only set
        /// PositionMode and repaint, and GeneratePinMenu offers only the modes the pin is not
        /// already in.
        /// </summary>
        public static void Handler_PinBindToInPort(Object sender, EventArgs e)
        {
            PinWrapper n = GetTypedTag<PinWrapper>(sender);
            if (n != null)
            {
                n.pin.PositionMode = PinPositionMode.INPORT;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        public static void Handler_PinBindToOutPort(Object sender, EventArgs e)
        {
            PinWrapper n = GetTypedTag<PinWrapper>(sender);
            if (n != null)
            {
                n.pin.PositionMode = PinPositionMode.OUTPORT;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        public static void Handler_PinUnbind(Object sender, EventArgs e)
        {
            PinWrapper n = GetTypedTag<PinWrapper>(sender);
            if (n != null)
            {
                n.pin.PositionMode = PinPositionMode.ABSOLUTE;
                n.doc.Editor.Painter.Paint(true);
            }
        }

        /// <summary>
        /// The pin is removed through the in-port visualization it belongs to, not through the
        /// document.
        /// </summary>
        public static void Handler_PinDelete(Object sender, EventArgs e)
        {
            PinWrapper n = GetTypedTag<PinWrapper>(sender);
            if (n != null)
            {
                n.pin.InPortVisualization.RemovePin (n.pin);
            }
        }
        #endregion

    }
}
