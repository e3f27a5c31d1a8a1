/*
 * Publishes the graph that currently contains this node on its graph output. The node activates
 * itself again whenever it is attached to or detached from a graph, or receives its default
 * command.
 */
using System;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [StaticNodeInfo( typeof(NThis), "GetNodeInfo" )]
  public class NThis : VisualNode
  {
    public static NodeInfoAttribute GetNodeInfo()
    {
      return new NodeInfoAttribute( Resources.NThis_Caption, Resources.Group_Basis, Resources.NThis_Description );
    }

    private readonly OutPort oP;

    public NThis()
      : base( true, false )
    {
      oP = new OutPort( this, "graph", typeof( IGraph ) );
      ParentChanged += ThisParentChanged;
    }

    private void ThisParentChanged(object sender, EventArgs e)
    {
      // Every attachment or detachment of a graph updates the outport.
      Activate();
    }

    public override void OnDefaultCommand()
    {
      // This lets the default command republish the current parent on demand.
      Activate();
    }

    public override void Work(TokenSet ts)
    {
      oP.UpdateToken( Parent, TokenState.Valid );
    }
  }
}
