/*
 * Draws a graph document's connections, pins, nodes and ports onto the editor's view control
 * through the current theme. It either repaints everything from OnPaint or draws single nodes and
 * connections on request. The view control is found through the document's editor, and the
 * editor's offset and zoom are applied to each Graphics used for drawing. Animation needs a fixed
 * call order: PrepareAnimation snapshots the scene into a bitmap, each step between
 * StartAnimationStep and EndAnimationStep draws onto a buffer seeded with that bitmap, and
 * EndAnimation releases it and repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Ext.Visual
{
	public class Painter : IPainter
	{
		private GraphVisualization gVis;
		private ITheme theme;
		/// <summary>
		/// Private buffer context for the custom-area and animation buffers, separate from
		/// BufferedGraphicsManager.Current used in OnPaint.
		/// </summary>
		private readonly BufferedGraphicsContext bgc = new BufferedGraphicsContext();
		/// <summary>
		/// Set only between StartAnimationStep and EndAnimationStep; while set, GetGraphics returns
		/// its Graphics, which callers must not dispose.
		/// </summary>
		private BufferedGraphics currentBG;
		private Graphics currentTarget;
		/// <summary>
		/// Snapshot of the whole scene taken by PrepareAnimation and copied into each animation
		/// step.
		/// </summary>
		private Bitmap buffer;
		/// <summary>
		/// Set by StartAnimationStep and cleared by EndAnimation; while it is true, PaintNode and
		/// PaintNodeCustomArea draw nothing.
		/// </summary>
		private bool animation;
		
		public GraphVisualization GraphVisualization
		{
			get
			{
				return gVis;
			}
			set
			{
				gVis=value;
			}
		}
		
		public void Paint(bool imidiate)
		{
			Control p = ViewControl;
			if(p == null)
			{
				return;
			}
			
			// Refresh paints synchronously while Invalidate only queues a paint; either call is
			// marshalled to the control's thread when made from another thread.
			MethodInvoker m = (imidiate?new MethodInvoker(p.Refresh):new MethodInvoker(p.Invalidate));
			if(p.InvokeRequired)
			{
				p.Invoke(m);
			}
			else
			{
				m();
			}
		}
		
		public void PaintNode(NodeVisualization nVis)
		{
			if(animation)
			{
				return;
			}
			
			Graphics g = GetGraphics();
			if(g != null)
			{
				PaintNodeWithGraphics(g, nVis);
				// Disposes only a Graphics that GetGraphics created itself; the animation buffer's
				// Graphics stays owned by EndAnimationStep.
				if((currentBG == null) || (g != currentBG.Graphics))
					g.Dispose();
			}
		}
		
		public void PaintNodeCustomArea(NodeVisualization nVis)
		{
			if(animation)
			{
				return;
			}
			
			Control p = ViewControl;
			if((!nVis.CustomArea) || (p == null))
			{
				return;
			}
			
			Graphics g = null;
			try
			{
				// If a Graphics cannot be created, the error is swallowed and the area is simply
				// not drawn.
				g = ViewControl.CreateGraphics();
			}
			catch(Exception)
			{}
			
			if(g!=null)
			{
				// Only the client area is redrawn, through a buffer sized to its pixel rectangle,
				// and only when that rectangle is at least partly visible.
				Rectangle r = Editor.WorkspaceToPixel(nVis.ClientRectangle);
				if(p.ClientRectangle.IntersectsWith(r))
				{
					BufferedGraphics bg = bgc.Allocate(g, r);
					
					TransformGraphics(bg.Graphics);
					theme.DrawNodeCustomArea(bg.Graphics, nVis);
					
					bg.Render();
					bg.Dispose();
				}
				g.Dispose();
			}
		}
		
		public void PaintConnection(IPort p, float x, float y)
		{
			Graphics g = GetGraphics();
			if(g != null)
			{
				PortVisualization pv = PortVisualization.GetFrom(p);
				if(pv!=null)
				theme.DrawConnection(g, pv, x, y);
				if((currentBG == null) || (g != currentBG.Graphics))
					g.Dispose();
			}
		}
		
		public void PaintConnection(IPort p1, IPort p2)
		{
			Graphics g = GetGraphics();
			if(g != null)
			{
				theme.DrawConnection(g, PortVisualization.GetFrom(p1), PortVisualization.GetFrom(p2), true);
				if((currentBG == null) || (g != currentBG.Graphics))
					g.Dispose();
			}
		}
		
		public ITheme Theme
		{
			get
			{
				return theme;
			}
			set
			{
				theme = value;
				// Changing the theme queues a full repaint.
				Paint(false);
			}
		}
		
		public Font DefaultFont
		{
			get
			{
				return theme.DefaultFont;
			}
		}
		
		public Color ForegroundColor
		{
			get
			{
				return theme.NodeForeground;
			}
		}
		
		public Color BackgroundColor
		{
			get
			{
				return theme.NodeBackground;
			}
		}
		
		public void PrepareAnimation()
		{
			Control p = ViewControl;
			if(p != null)
			{
				// The snapshot matches the view's client size and is drawn by the same OnPaint
				// used for normal painting.
				buffer = new Bitmap(p.ClientSize.Width, p.ClientSize.Height);
				Graphics g = Graphics.FromImage(buffer);
				OnPaint(this, new PaintEventArgs(g, p.ClientRectangle));
				g.Dispose();
			}
		}
		
		public void StartAnimationStep()
		{
			Control p = ViewControl;
			if(p != null)
			{
				animation = true;
				currentTarget = p.CreateGraphics();
				// The snapshot is copied before the transform is applied, so it lands at pixel
				// coordinates while later drawing uses workspace coordinates.
				currentBG = bgc.Allocate(currentTarget, p.ClientRectangle);
				Graphics g = currentBG.Graphics;
				g.DrawImageUnscaled(buffer, 0, 0);
				TransformGraphics(g);
			}
		}
		
		public void EndAnimationStep()
		{
			if(currentBG != null)
			{
				currentBG.Render();
				currentBG.Dispose();
				currentBG = null;
				currentTarget.Dispose();
				currentTarget = null;
			}
		}
		
		public void EndAnimation()
		{
			if(buffer != null)
			{
				buffer.Dispose();
				buffer = null;
				// The immediate repaint happens while animation is still true. Both the repaint
				// and the reset run only if a snapshot existed.
				Paint(true);
				animation = false;
			}
		}

        public void OnPaint(object sender, PaintEventArgs e)
		{
			IGraphDocument gDoc = gVis.GraphDocument;
			if(gDoc == null)
			{
				return;
			}
			
			Control p = ViewControl;
			if(p == null)
			{
				return;
			}
			
			try
			{
				if (e == null)
				{
					throw new System.ArgumentNullException("e");
				}
				
				// Ohne Theme wird nichts gezeichnet
				if (theme == null)
				{
					return;
				}
				
				// Zielgraphik setzen
				Graphics g = e.Graphics;
				
				// Puffern
				BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(g, new Rectangle(0, 0, p.Width, p.Height));
                // The buffer covers the whole control in pixels; the transform maps workspace
                // coordinates into it.
                TransformGraphics(bg.Graphics);

                // Hintergrund zeichnen
                theme.DrawBackground(bg.Graphics);

                if (gVis.GraphDocument != null)
                {
                    IGraph graph = gVis.GraphDocument.Graph;
                    INode[] allNodes = graph.ToArray();

                    // All connections are drawn before any node, so node bodies and ports cover
                    // the connection ends. Both passes walk the array from last to first, so
                    // earlier nodes end up on top.
                    for (int i = (allNodes.Length - 1); i >= 0; i--)
                    {
                        PaintNodeConnectionsWithGraphics(bg.Graphics, allNodes[i]);
                    }

                    for (int i = (allNodes.Length - 1); i >= 0; i--)
                    {
                        // GetFrom attaches a new visualization to any node that lacks one, so a
                        // full paint can add extensions.
                        NodeVisualization nv = NodeVisualization.GetFrom(allNodes[i]);
                        PaintNodeWithGraphics(bg.Graphics, nv);
                    }
                }
				
				// Puffer ausgeben
				bg.Render();
				
				// Puffer freigeben
				bg.Dispose();
			}
			catch(Exception ex1)
			{
				// Errors during painting are logged instead of escaping the paint handler.
				CoreTrace.Error(621, "Unbekannter Fehler", ex1);
			}
        }
        
        private IEditor Editor
        {
        	get
        	{
        		if((gVis != null) && (gVis.GraphDocument != null))
				{
        			return gVis.GraphDocument.Editor;
        		}
        		else
        		{
        			return null;
        		}
        	}
        }
        
        private Control ViewControl
        {
        	get
        	{
        		IEditor e = Editor;
        		if((e != null) && (e.Control != null) && (e.Control.ViewControl != null))
				{
        			return e.Control.ViewControl;
        		}
        		else
        		{
        			return null;
        		}
        	}
        }
        
        private void TransformGraphics(Graphics g)
        {
        	// With the default prepend order, a workspace point maps to p*zoom - offset, e.g. zoom
        	// 2, offset 100 and x 80 give pixel 60. Editor must be non-null here.
        	EditorControl c = Editor.Control;
        	g.TranslateTransform(-c.OffsetX, -c.OffsetY);
			g.ScaleTransform(c.Zoom, c.Zoom);
        }
        
		private Graphics GetGraphics()
		{
			if(currentBG != null)
			{
				return currentBG.Graphics;
			}
			try
			{
				// If ViewControl is null, this throws and the method returns null, which callers
				// treat as nothing to draw.
				Graphics g = ViewControl.CreateGraphics();
				TransformGraphics(g);
				return g;
			}
			catch(Exception)
			{
				return null;
			}
		}
		
		private void PaintNodeWithGraphics(Graphics g, NodeVisualization nVis)
		{
			IGraphDocument gDoc = gVis.GraphDocument;
			INode node = nVis.OwnerNode;
			if(gDoc == null)
			{
				return;
			}
			
			NodePaintHandler paintHandler = nVis.PaintHandler;
			if(paintHandler==null)
			{
				// Without a per-node handler, the theme draws the node body.
				paintHandler = new NodePaintHandler(theme.DrawNode);
			}
			paintHandler(g, nVis, node==gDoc.SelectedNode);
			
			foreach (InPort p in node.GetChildrenByType<InPort>())
			{
				PortVisualization pv = PortVisualization.GetFrom(p);
				// While a connection is being dragged from a selected port, ports it cannot
				// connect to are drawn as disabled.
				if(!gDoc.IsConnectingInProgress || (gDoc.SelectedPort == null))
				{
					theme.DrawPort(g, pv, false);
				}
				else
				{
					Type t;
					bool isDisabled = !gDoc.SelectedPort.IsConnectableTo(p, out t);
					theme.DrawPort(g, pv, isDisabled);
				}
			}

			foreach (OutPort p in node.GetChildrenByType<OutPort>())
			{
				PortVisualization pv = PortVisualization.GetFrom(p);
				if(!gDoc.IsConnectingInProgress || (gDoc.SelectedPort == null))
				{
					theme.DrawPort(g, pv, false);
				}
				else
				{
					Type t;
					bool isDisabled = !gDoc.SelectedPort.IsConnectableTo(p, out t);
					theme.DrawPort(g, pv, isDisabled);
				}
			}

			// The custom area is drawn after the body and ports, so it sits on top of them.
			if(nVis.CustomArea)
			{
				theme.DrawNodeCustomArea(g, nVis);
			}
		}
		
		private void PaintNodeConnectionsWithGraphics(Graphics g, INode node)
		{
			IGraphDocument gDoc = gVis.GraphDocument;
			if(gDoc == null)
			{
				return;
			}
			
			foreach (InPort p in node.GetChildrenByType<InPort>())
			{
				// Each connection is drawn once, from its in-port, and only when the connected
				// out-port's node belongs to the same graph.
				if(p.IsConnected() && (p.ConnectedOutPort.Parent.Graph == node.Graph))
				{
					PortVisualization srcVis = PortVisualization.GetFrom(p);
					PortVisualization dstVis = PortVisualization.GetFrom(p.ConnectedOutPort);
					bool isHighlighted = gDoc.SelectedPort == p;
					theme.DrawConnection(g, srcVis, dstVis, isHighlighted);
					// Pins are drawn only while the document has them switched on; the selected
					// pin is highlighted.
					if(gDoc.IsPinVisible)
					{
						foreach (Pin pn in srcVis.Pins)
						{
							bool isPinHighlighted = gDoc.SelectedPin == pn;
							theme.DrawPin(g, pn, isPinHighlighted);
						}
					}
				}
			}
		}
	}
}
