namespace SoltaNor.Ext.Visual
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
    
	using GC = SoltaNor.Core;

	/// <summary>implementation of the document for editiong graphs</summary>
	/// <remarks>
	/// 
	/// This class implements the typical part of a graph edit document. It uses some kind of 'mediator' pattern,
	/// with connect all events and methods of the {@link doc IGraphDocument} and {@link visual IEditor} interfaces.
	/// 
	/// </remarks>

	public class GraphDocument: IGraphDocument, IDisposable
	{
		/// <summary>
		/// Set once in the constructor and never replaced; the document's event subscriptions are
		/// tied to this one graph instance.
		/// </summary>
		private readonly GC.IGraph graph;
		private IEditor editor;
		private bool autoRepaint = true;
	
		/// true, if the pin visibility is activated
		private bool pinVisible;
	
		/// the currently selected node if any
		private GC.INode selectedNode;
	
		/// the currently selected port if any
		private GC.IPort selectedPort;
	
		/// the currently selected pin if any
		private Pin selectedPin;

        /// true if a process for connecting a port to an other port/pin is in progress 
		private bool connectingInProgress;

		private GC.INode nodeUnderMouse;
        private GC.IPort portUnderMouse;

        /// <summary>create a document for the specified graph and register it at the graph's visualization</summary>
        public GraphDocument( GC.IGraph graph )
        {
            // The four subscriptions below are the only way node, connection and disposal changes
            // reach the document; none of them are removed in Dispose.
            this.graph = graph;
            graph.ChildAdded += this.NotifyNodeAdded;
            graph.ChildRemoved += this.NotifyNodeRemoved;
            graph.ConnectionAffected += this.NotifyConnectionAffected;
            graph.Disposing += this.NotifyGraphDisposing;

            // GetGraphVis returns null when the graph has no "DNVisual:VisualGraph" extension, so
            // the next line throws for a graph without that extension.
            GraphVisualization gVis = GetGraphVis();
            gVis.GraphDocument = this;

            // Event id 601 is the trace code for document initialization.
            GC.CoreTrace.Verbose(601, "Dokument initialisiert.");
        }

        #region events new stype
        
		/// <summary>raised if mouse button is pressed or released on the view</summary>
        public event EventHandler<EditorMouseEventArgs> MouseDown;
        public event EventHandler<EditorMouseEventArgs> MouseMove;
        public event EventHandler<EditorMouseEventArgs> MouseUp;
        public event EventHandler MouseHover;
        public event EventHandler<EditorMouseEventArgs> MouseClick;
        public event EventHandler<EditorMouseEventArgs> MouseDoubleClick;
        public event EventHandler Disposing;


		/// <summary>raised, when the mouse has moved over a node</summary>
		public event EventHandler<EditorNodeEventArgs> MouseNodeEnter;

		/// <summary>raised, when the mouse has moved left a node</summary>
		public event EventHandler<EditorNodeEventArgs> MouseNodeLeave;

		/// <summary>raised, after the user has selected a node</summary>
		public event EventHandler<EditorNodeEventArgs> NodeSelect;

		/// <summary>raised, after the user has chosen the help command for a node</summary>
		public event EventHandler<EditorNodeEventArgs> NodeHelp;

		/// <summary>raised, after the user has chosen the nodes properties</summary>
		public event EventHandler<EditorNodeEventArgs> NodeProperties;


		/// <summary>raised, when the mouse has moved over a port</summary>
		public event EventHandler<EditorPortEventArgs> MousePortEnter;

		/// <summary>raised, when the mouse has moved left a port</summary>
		public event EventHandler<EditorPortEventArgs> MousePortLeave;

		/// <summary>raised, after the user has chosen a port's properties</summary>
		public event EventHandler<EditorPortEventArgs> PortProperties;

      
		/// <summary>raised if the user chooses the command is sent if the user
		/// chooses an menu/button to open the sub graph represented by the node</summary>
        public event EventHandler<GC.SubGraphEventArgs> ShowSubGraph;

        #endregion

        #region Call Events
        /// <summary>fire the MouseMove Event</summary>
        public void OnMouseMove( EditorMouseEventArgs e )
        {
            if( MouseMove != null ) MouseMove( this, e );
        }
        /// <summary>fire the MouseDown Event</summary>
        public void OnMouseDown( EditorMouseEventArgs e )
        {
            if( MouseDown != null ) MouseDown( this, e );
        }
        /// <summary>fire the MouseUp Event</summary>
        public void OnMouseUp( EditorMouseEventArgs e )
        {
            if( MouseUp != null ) MouseUp( this, e );
        }
        /// <summary>fire the MouseHover Event</summary>
        public void OnMouseHover()
        {
            if( MouseHover != null ) MouseHover( this, EventArgs.Empty );
        }

        /// <summary>fire the MouseClick Event</summary>
        public void OnMouseClick( EditorMouseEventArgs e )
        {
            if( MouseClick != null ) MouseClick( this, e );
        }
        /// <summary>fire the MouseDoubleClick Event</summary>
        public void OnMouseDoubleClick( EditorMouseEventArgs e )
        {
            if( MouseDoubleClick != null ) MouseDoubleClick( this, e );
        }

        /// <summary>fire the MouseNodeEnter Event</summary>
        public void OnMouseNodeEnter( EditorNodeEventArgs e )
        {
            if( MouseNodeEnter != null ) MouseNodeEnter( this, e );
        }
        /// <summary>fire the MouseNodeLeave Event</summary>
        public void OnMouseNodeLeave( EditorNodeEventArgs e )
        {
            if( MouseNodeLeave != null ) MouseNodeLeave( this, e );
        }
        /// <summary>fire the NodeSelect Event</summary>
        public void OnNodeSelect( EditorNodeEventArgs e )
        {
            if( NodeSelect != null ) NodeSelect( this, e );
        }
        /// <summary>fire the NodeHelp Event</summary>
        public void OnNodeHelp( EditorNodeEventArgs e )
        {
            if( NodeHelp != null ) NodeHelp( this, e );
        }
        /// <summary>fire the NodeProperties Event</summary>
        public void OnNodeProperties( EditorNodeEventArgs e )
        {
            if( NodeProperties != null ) NodeProperties( this, e );
        }

        /// <summary>fire the PortEnter Event</summary>
        public void OnMousePortEnter( EditorPortEventArgs e )
        {
            if( MousePortEnter != null ) MousePortEnter( this, e );
        }
        /// <summary>fire the PortLeave Event</summary>
        public void OnMousePortLeave( EditorPortEventArgs e )
        {
            if( MousePortLeave != null ) MousePortLeave( this, e );
        }
        /// <summary>fire the PortProperties Event</summary>
        public void OnPortProperties( EditorPortEventArgs e )
        {
            if( PortProperties != null ) PortProperties( this, e );
        }

        /// <summary>fire the ShowSubGraph Event</summary>
        public void OnShowSubGraph( GC.SubGraphEventArgs e )
        {
            if( ShowSubGraph != null ) ShowSubGraph( this, e );
        }

        #endregion

        /// <summary>
        /// test wether a point with the given coordinate is within a node, 
        /// inclusively in this case, the node's border, then return the node, or wether within a port,
        /// then return the port, or wehter within a pin, then return the pin,
        /// all referenced as parameters.
        /// If non of them, return all to null.
        /// </summary>
        public void HitTest(
            float x,
            float y,
            out GC.INode  node,
            out GC.IPort  port,
            out Pin pin
        ) {
            node = null;
            port = null;
            pin = null;
            // Nodes are tested in graph child order and the first hit wins, so with overlapping
            // nodes the one that comes earlier in Children is reported.
            if (graph != null) {
                //loop over all nodes, test whether the mouse is within the node's bound,
                foreach (GC.INode graphNode in graph.Children) {
                    NodeVisualization nVis = NodeVisualization.GetFrom(graphNode);
                    if (nVis == null) {
                        // A node without visualization is skipped with a warning instead of
                        // throwing, so one incomplete node does not break hit testing for the
                        // rest.
                        GC.CoreTrace.Warning(620, "HitTest für Knoten ohne Visualisierung.");
                    } else {
                        //test whether the mouse is within the node
                        if (nVis.IsMouseInside(x, y, false)) {
                            node = graphNode;
                            return;
                        } else if (nVis.IsMouseInside(x, y, true)) {
                            //the mouse is within the border but not the node.
                            //so maybe it is within a port?
                            GC.IPort gPort = nVis.GetPortByMouse(x, y);
                            if (gPort != null) {
                                port = gPort;
                                return;
                            }
                        }
                    }
                }
                // Pins are searched in a second pass only after no node or port matched, so a pin
                // lying over a node is never reported.
                foreach (GC.INode gNode in graph.Children) {
                    //loop over all ports
                    //Hint: inports may have pins.
                    foreach (GC.InPort gInPort in gNode.GetChildrenByType<GC.InPort>()){
                        PortVisualization pVis = PortVisualization.GetFrom(gInPort);
                        // GetFrom is not null-checked here, unlike the node pass above; an in-port
                        // without visualization would throw.
                        Pin aPin = pVis.GetPinByMouse(x, y);
                        if (aPin != null) {
                            //found
                            pin = aPin;
                            return;
                        }
                    }//for ports
                }//for node
            } //if graph
        }//end method
    
		/// <summary>
		/// With border true the border band counts as inside. Returns the first matching node in
		/// child order, or null when the graph is null or nothing matches.
		/// </summary>
		public GC.INode GetNodeByMouse(float x, float y, bool border) {
            if (graph != null) {
                foreach (GC.INode graphNode in graph.Children) {
                    NodeVisualization nVis = NodeVisualization.GetFrom(graphNode);
                    if (nVis.IsMouseInside(x, y, border))
                        return graphNode;
                }
            }
            return null; //none found
        }

		/// <summary>
		/// Returns from the first node whose bounds including border contain the point, even if
		/// that node has no port there, so a later node's port at the same point is never found.
		/// </summary>
		public GC.IPort GetPortByMouse(float x, float y) {
            //loop over all nodes, test whether the mouse is within the node's bound,
            foreach (GC.INode graphNode in graph.Children) {
                NodeVisualization nVis = NodeVisualization.GetFrom(graphNode);
                //test whether the mouse is within the node
                if (nVis.IsMouseInside(x, y, true)) {
                    //the mouse is within the border but not the node.
                    //so maybe it is within a port?
                    return nVis.GetPortByMouse(x, y); //found
                }
            }
    	    return null; //none found
        }

		/// <summary>
		/// Only in-ports are searched because pins belong to in-port visualizations; the first pin
		/// found in node and port order is returned.
		/// </summary>
		public Pin GetPinByMouse(float x, float y) {
            //loop over all ports
            foreach (GC.INode gNode in graph.Children) {
                //loop over all ports
                foreach (GC.InPort gInPort in gNode.GetChildrenByType<GC.InPort>()){
                    PortVisualization pVis = PortVisualization.GetFrom(gInPort);
                    Pin pin = pVis.GetPinByMouse(x, y);
                    if (pin != null)
                        return pin;
                }//for ports
            }//for node
            return null; //none found
        }

        /// <summary>returns the visualization extension of the graph, or null if the graph has none</summary>
        public GraphVisualization GetGraphVis() {
            string id = "DNVisual:VisualGraph";
            if (!graph.HasExtension(id))
                return null;
            return graph.GetExtension(id) as GraphVisualization;
        }
    
        #region Action Events 
        /// <summary>
        /// This method repaints the graph via the editor's painter,
        /// if auto repaint is activated and a painter is available.
        /// </summary>
        private void Repaint(bool imidiate) {
            // Auto repaint can be switched off to batch changes; with no editor or painter the
            // call is silently ignored.
            if (this.autoRepaint && this.editor != null && this.editor.Painter != null) {
                this.editor.Painter.Paint(imidiate);
            }
        }
        
        /// <summary>
        /// This method is called, if some user command is chosen via the context menu,
        /// The given command (tag of the menu item) is executed for the selectedNode or selectedPin,
        /// commands not known here are sent to the selected node via method {@Link core IPart#executeCommand}.
        /// </summary>
        private void NotifyContextMenuItemClick(
			object sender, 
			EventArgs e
		) {
            // Every item built by CreateContextMenuItem carries its command string in Tag, which
            // selects the branch below.
            ToolStripMenuItem item = ((ToolStripMenuItem) sender);

            //case: the command has addressed a node
            switch ((string) item.Tag) {
            case "help_node":
                // Commands from the node menu act on selectedNode, so the node must be selected
                // before its menu is shown.
                OnNodeHelp(this.selectedNode);
                break;
            case "lock_node":
                NodeVisualization nVis = NodeVisualization.GetFrom(this.selectedNode);
                nVis.IsMoveable=false;
                // Only the node is repainted because changing movability does not alter other
                // nodes or connections.
                editor.Painter.PaintNode(nVis);
                break;
            case "free_node":
                NodeVisualization nVis2 = NodeVisualization.GetFrom(this.selectedNode);
                nVis2.IsMoveable=true;
                editor.Painter.PaintNode(nVis2);
                break;
            case "delete_node":
                // SelectNothing sets SelectedNode to null, so the node is kept here first;
                // removing it from Children also raises ChildRemoved, which repaints.
                GC.INode fNode = this.selectedNode; // no more after SelectNothing()
                this.SelectNothing();
                graph.Children.Remove(fNode);
                fNode.Dispose();
                break;
            case "isolate_node":
                this.selectedNode.Isolate();
                break;
            //case the command has addressed a pin
            case "relInPort_pin":
                this.selectedPin.PositionMode = PinPositionMode.INPORT;
                // Pin commands clear the selected pin after one use; only the delete command
                // triggers a repaint.
                this.selectedPin = null;
                break;
            case "relOutPort_pin":
                this.selectedPin.PositionMode = PinPositionMode.OUTPORT;
                this.selectedPin = null;
                break;
            case "absolute_pin":
                this.selectedPin.PositionMode = PinPositionMode.ABSOLUTE;
                this.selectedPin = null;
                break;
            case "delete_pin":
                this.selectedPin.InPortVisualization.RemovePin(
                   this.selectedPin
                );
                selectedPin = null;
                Repaint(false);
                break;
            default:
                // Tags not matched above are taken to be node commands from n.Commands in
                // CreateNodeContextMenu and are passed back to the node.
                this.selectedNode.OnCommand((string) item.Tag);
                break;
            }//switch
        }//method
        
		#endregion

		#region private and internal methods

		/// <summary>raises MouseDown for a mouse button pressed on the editor control</summary>
		private void EditorControl_MouseDown(
			Object sender,
			MouseEventArgs e
		) {
			if (MouseDown != null) {
				MouseDown(this, new EditorMouseEventArgs(e, this.editor));
			}
		}

		private void EditorControl_MouseMove(
			Object sender,
			MouseEventArgs e
		) {
			EditorMouseEventArgs arg = new EditorMouseEventArgs(e, this.editor);
			// Setting these properties raises leave and enter events whenever the item under the
			// mouse changes, before MouseMove listeners run.
			this.NodeUnderMouse = arg.Node;
            this.PortUnderMouse = arg.Port;
            if (MouseMove != null) MouseMove( this, arg );
		}

		private void EditorControl_MouseUp(
			Object sender,
			MouseEventArgs e
		) {
			if (MouseUp != null) {
				MouseUp(this, new EditorMouseEventArgs(e, this.editor));
			}
		}

		private void EditorControl_MouseDoubleClick(
			Object sender, 
			MouseEventArgs e
		) {
			if (MouseDoubleClick != null) {
				MouseDoubleClick(this, new EditorMouseEventArgs(e, this.editor));
			}
		}

    
		#endregion
		
		#region properties with interface IGraphDocument and other public methods
		/// <summary>must be property because it should be possible to change in the middle of a connection process </summary>
		private GC.INode NodeUnderMouse {
			get { 
                return this.nodeUnderMouse;
			}
			set {
                // Events fire only on an actual change; leave is raised for the old item before
                // enter for the new one, and the field is updated last.
                if (this.nodeUnderMouse != value) {
                    if (this.nodeUnderMouse != null) {
                        OnNodeLeave(this.nodeUnderMouse);
                    }
                    if (value != null) {
                        OnNodeEnter(value);
                    }
                    this.nodeUnderMouse = value;
                }
			}
		}

        /// <summary>must be property because it should be possible to change in the middle of a connection process </summary>
        private GC.IPort PortUnderMouse {
			get { 
                return this.portUnderMouse;
			}
			set {
                // Same order as NodeUnderMouse: leave the old port, enter the new one, then store
                // it.
                if (this.portUnderMouse != value) {
                    if (this.portUnderMouse != null) {
                        OnPortLeave(this.portUnderMouse);
                    }
                    if (value != null) {
                        OnPortEnter(value);
                    }
                    this.portUnderMouse = value;
                }
			}
		}

        private void OnNodeSelect(GC.INode n)
        {
		    if (NodeSelect != null) {
			    NodeSelect(this, new EditorNodeEventArgs(n));
		    }
        }
        private void OnNodeEnter(GC.INode n)
        {
		    if (MouseNodeEnter != null) {
			    MouseNodeEnter(this, new EditorNodeEventArgs(n));
		    }
        }
        private void OnNodeLeave(GC.INode n)
        {
		    if (MouseNodeLeave != null) {
			    MouseNodeLeave(this, new EditorNodeEventArgs(n));
		    }
        }
        private void OnNodeHelp(GC.INode n)
        {
		    if (NodeHelp != null) {
			    NodeHelp(this, new EditorNodeEventArgs(n));
		    }
        }
        private void OnPortEnter(GC.IPort p)
        {
		    if (MousePortEnter != null) {
			    MousePortEnter(this, new EditorPortEventArgs(p));
		    }
        }
        private void OnPortLeave(GC.IPort p)
        {
		    if (MousePortLeave != null) {
			    MousePortLeave(this, new EditorPortEventArgs(p));
		    }
        }

		/// <summary>
		/// Pin and port are cleared before the node; SelectedNode also clears both and raises
		/// NodeSelect with null only when a node was selected.
		/// </summary>
		public void SelectNothing() {
			this.SelectedPin = null;
			this.SelectedPort = null;
			this.SelectedNode = null;
		}
		


		/// <summary>
		/// Reuses selectedPort as the drag source and bypasses the property setter, so the selected
		/// pin is not cleared here.
		/// </summary>
		public void BeginConnectingProcess(GC.IPort p) {
            selectedPort = p;
            connectingInProgress = true;
            editor.Painter.PrepareAnimation();
		}

		/// <summary>
		/// Called once per mouse move during a drag. The line ends at the cursor unless the port
		/// under it is connectable to the source, and then it snaps to that port.
		/// </summary>
		public void WhileConnectingProcess(
            float x,
            float y,
            GC.IPort portUnderCursor
		) {
            editor.Painter.StartAnimationStep();
            if (portUnderCursor == null) {
              editor.Painter.PaintConnection(selectedPort, x, y); // no valid port for connecting
            } else {
              Type ty;
              if (selectedPort.IsConnectableTo(portUnderCursor, out ty)) {
                editor.Painter.PaintConnection(selectedPort, portUnderCursor);
              } else {
                editor.Painter.PaintConnection(selectedPort, x, y); // no valid port for connecting
              }
            }

            editor.Painter.EndAnimationStep();
		}

		public void EndConnectingProcess(GC.IPort n) {
			//deconnect selectedPort if it is an inport
			if (selectedPort as GC.InPort != null) {
				((GC.InPort) selectedPort).Disconnect();
			}
			
			//connection process ended outside of any port
            Type dType;
			// Connect is called only for an out-port to in-port pair in either direction. The
			// target in-port loses its old link first, so a new connection replaces it.
			if (n != null && selectedPort.IsConnectableTo(n, out dType)) {
                if (n as GC.InPort != null) 
                        ((GC.InPort) n).Disconnect();
                if (n as GC.InPort != null && selectedPort as GC.OutPort != null) {
				    ((GC.OutPort) selectedPort).Connect((GC.InPort) n, dType);				
                } else if (n as GC.OutPort != null && selectedPort as GC.InPort != null) {
					((GC.OutPort) n).Connect((GC.InPort) selectedPort, dType);
                }
			}
			
			//do clean up
			selectedPort = null;
			// The drag state is reset whether or not a connection was made, so every
			// BeginConnectingProcess must be followed by this call to end the animation.
			this.connectingInProgress = false;
			editor.Painter.EndAnimation();
		}

        public bool IsConnectingInProgress { 
            get { 
                return connectingInProgress;
            }
        }

		/// <summary>
		/// This method is only called, if a node is added to the graph.
		/// It sends {@link doc IGraphDocument#repaint} 
		/// and readapt the editor view bounds to have the new node always visible.
		/// </summary>
		private void NotifyNodeAdded(object sender, SoltaNor.Model.ChildEventArgs<GC.IGraph, GC.INode> nea) {
			NotifyNodeAffected();
		}

		/// <summary>
		/// This method is only called, if a node is removed from the graph.
		/// It sends {@link doc IGraphDocument#repaint} 
		/// and readapt the editor view bounds to the existing nodes.
		/// </summary>
		private void NotifyNodeRemoved(object sender, SoltaNor.Model.ChildEventArgs<GC.IGraph, GC.INode> cea) {
			//if the removed node is selected, deselect it
			if (cea.Child == this.SelectedNode) 
				this.SelectedNode = null;
			
			// Clearing the selection through the property clears port and pin too and raises
			// NodeSelect with null.
			NotifyNodeAffected();
		}

		/// <summary> 
		/// This method is called, if nodes are added to or removed from the graph.
		/// It sends {@link doc IGraphDocument#repaint} and readapt the editor view bounds
		/// to have all nodes always visible.
		/// </summary>
		private void NotifyNodeAffected() {
			//resize only, if editor is set
			if (this.editor != null)
				this.editor.ResizeView();
			
			// Repaints immediately because a node change can move the view bounds, unlike the
			// deferred repaint for connection changes.
			this.Repaint(true);
		}

		/// <summary>
		/// This method is only called, if some connections are modified somewhere in the graph.
		/// It sends {@link doc IGraphDocument#repaint} to update the visual representation of the graph.
		/// </summary>
		private void NotifyConnectionAffected(
			object sender, 
			GC.ConnectionEventArgs cea
		) {
			Repaint(false);
		}
        #endregion IGraphDocument

        /// <summary>
        /// notify, that the graph model is disposing,
        /// calls only {@link Dispose}.
        /// </summary>
        private void NotifyGraphDisposing(object sender, EventArgs e) {
            // Disposing the graph disposes the document; the disposed flag keeps a later
            // Dispose call from running the body again.
            Dispose();
        }
		
        #region Context Menu Creation
        /// <summary>
        /// This method creates an ContextMenu for node related events,
        /// and sets the item command in the clientProperty of tag of each item as a string.
        /// </summary>
        private ContextMenuStrip CreateNodeContextMenu(GC.INode n) {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(this.CreateContextMenuItem(
				"&Hilfe für diesen Knoten",
				"help_node"
            ));
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(this.CreateContextMenuItem("&Isolieren", "isolate_node"));
            // A node without visualization makes this throw, so the node menu requires a
            // "DNVisual:VisualNode" extension.
            NodeVisualization gVis = NodeVisualization.GetFrom(n);
            if (gVis.IsMoveable) { 
                menu.Items.Add(this.CreateContextMenuItem("Ein&frieren", "lock_node"));
            } else {
                menu.Items.Add(this.CreateContextMenuItem("Freigeben", "free_node"));
            }

            if (gVis.Deletable) { 
                menu.Items.Add(this.CreateContextMenuItem("&Löschen", "delete_node"));
            }
			
            //create context menu for the command set of the node
            IDictionary<string, string> commands = n.Commands;
            if (commands.Count > 0) {
                menu.Items.Add(new ToolStripSeparator());
                // Each node command is shown by its value and dispatched by its key through the
                // default branch of NotifyContextMenuItemClick.
                foreach (KeyValuePair<string,string> entry in commands) {
                    menu.Items.Add(this.CreateContextMenuItem(entry.Value, entry.Key));
                }
            }
			return menu;
		}//end method

        private ContextMenuStrip CreatePinContextMenu(Pin p) {
            ContextMenuStrip menu = new ContextMenuStrip();
            // Each mode offers the two modes it is not in, and deleting is always offered.
            switch (p.PositionMode) {
            case PinPositionMode.ABSOLUTE:
                menu.Items.Add(
					this.CreateContextMenuItem("An &Eingang binden", "relInPort_pin")
				);
                menu.Items.Add(
					this.CreateContextMenuItem("An &Ausgang binden", "relOutPort_pin")
				);
                break;
            case PinPositionMode.INPORT:
                menu.Items.Add(
					this.CreateContextMenuItem("&Fixieren", "absolute_pin")
				);
                menu.Items.Add(
					this.CreateContextMenuItem("An &Ausgang binden", "relOutPort_pin")
				);
                break;
            case PinPositionMode.OUTPORT:
                menu.Items.Add(this.CreateContextMenuItem("&Fixieren", "absolute_pin"));
                menu.Items.Add(this.CreateContextMenuItem("An &Eingang binden", "relInPort_pin"));
                break;
            }
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(this.CreateContextMenuItem("&Löschen", "delete_pin"));
			return menu;
        }

        private ToolStripMenuItem CreateContextMenuItem(
			string caption, 
			string command
		) {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(caption);
            menuItem.Tag = command;
            menuItem.Click += NotifyContextMenuItemClick;
            return menuItem;
        }
        #endregion
        
        #region IGraphDocument impl 
        /// <summary>
        /// Returns the runtime of the graph
        /// </summary>
        public GC.IRuntime Runtime {
			get { 
                return graph.Runtime;
			}
		}
		
		/// <summary>
		/// Returns the graph of this graphdocument (Model)
		/// </summary>
		public GC.IGraph Graph {
			get { 
            	return this.graph;
			}
		}

        /// <summary>
        /// sets the property
        /// </summary>
		public IEditor Editor {
			get { 
				return editor;
			}
			set {
				// Only the concrete Editor type keeps a back-reference; it is unlinked from the
				// old editor before the new one is linked, so at most one Editor points at this
				// document.
				Editor edit;
				//remove link to this from old editor
				if ((edit = this.editor as Editor) != null)
					edit.GraphDocument = null;
				this.editor = value;
				//read link to this from new editor
				if ((edit = this.editor as Editor) != null)
					edit.GraphDocument = this;
			}
		}

        public bool AutoRepaint { 
            get {
                return this.autoRepaint;
            }
            set {
                this.autoRepaint = value;
            }
        }

        /// <summary>
        /// sets the property
        /// </summary>
		public bool IsPinVisible { 
			get { 
            	return pinVisible;
			}
			set {
				pinVisible = value;
			}
		}

        /// <summary>
        /// Property
        /// </summary>
		public GC.INode SelectedNode {
			get { 
				return selectedNode;
			}
			set {
				// Assigning the same node again does nothing, so NodeSelect and the repaint fire
				// only on a real change; port and pin are cleared first.
				if (this.selectedNode != value) {
					this.SelectedPort = null;
					this.SelectedPin = null;

					selectedNode = value;
                    Repaint(false);
                    OnNodeSelect(selectedNode);
				}
			}
		}


        /// <summary>Property</summary>
		public GC.IPort SelectedPort {
			get { 
				return selectedPort;
			}
			set {
				// A new port clears the pin; setting the same port keeps the pin.
				if (this.selectedPort != value) {
					this.SelectedPin = null;

					selectedPort = value;
				}
			}
		}

        /// <summary>Property</summary>
		public Pin SelectedPin {
			get { 
				return selectedPin;
			}
			set {
				selectedPin = value;
			}
		}
		#endregion

        #region IDisposable Impl 
        public virtual void Dispose() {
            // Dispose can run from the graph's Disposing event and an explicit call; the flag
            // makes only the first call do anything.
            if (this.disposed)
                return;
            this.disposed = true;

        	//notify listeners
			if (Disposing != null)
				Disposing(this, EventArgs.Empty);

            // Clearing the node may repaint and raise NodeSelect with null, and this happens after
            // the Disposing listeners have run.
            this.SelectedNode = null;
            this.SelectedPort = null;
            this.SelectedPin = null;
            this.Editor = null;
        }
        /// <summary>
        /// The finalizer only marks the document disposed; it raises no events and does not touch
        /// the editor, since it runs on the finalizer thread.
        /// </summary>
        ~GraphDocument() {
            this.disposed = true;
        }
        #endregion
        #region accessors Properties 
        #endregion
        #region local definitions, attributes and members 
        /// <summary>Flag for {@link dispose}, true if {@link dispose} is called</summary>
        private bool disposed = false;
        #endregion
    }//class

}//namespace
