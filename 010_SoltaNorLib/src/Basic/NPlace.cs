/*
 * A small unnamed 8x8 waypoint that forwards each input token unchanged to its output, whose type
 * follows the input.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NPlace: VisualNode
  {
    private readonly InPort iP;
    private readonly OutPort oP;

    public NPlace()
      : base(true, false)
    {
      iP = new InPort(this, "in");
      oP = new OutPort(this, "out", iP);

      // The input may queue tokens and the node is marked parallelizable; Work keeps no state
      // between calls.
      iP.CanHaveQueue = true;
      IsParallelizable = true;
    }

    public override void Work(TokenSet ts)
    {
      oP.UpdateToken(ts[iP]);
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      base.InitVisualization(nVis);
      nVis.ShowName = false;
      nVis.ClientWidth = 8;
      nVis.ClientHeight = 8;
    }
  }
}
