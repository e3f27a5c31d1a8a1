/*
 * Forwards each input token's value and state to the output without passing on its stream or
 * index.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [StaticNodeInfo(typeof(NStripStream), "GetNodeInfo")]
  public class NStripStream: VisualNode
  {
    // Input
    private readonly InPort iP;

    // Output
    private readonly OutPort oP;

    /// <summary>
    /// Caption, group and description come from resources; the class attribute names this method by
    /// string.
    /// </summary>
    public static NodeInfoAttribute GetNodeInfo()
    {
      return new NodeInfoAttribute(Resources.NStripStream_Caption,
                                   Resources.Group_Basis,
                                   Resources.NStripStream_Description);
    }

    public NStripStream():base(false, false)
    {
      iP = new InPort(this, "in");

      oP = new OutPort(this, "out", iP);

      iP.CanHaveQueue = true;
      IsParallelizable = true;
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NStripStream_pic;
    }

    public override void Work(TokenSet ts)
    {
      var tok = ts[iP];
      // Unlike NPlace, only value and state are handed on; the overload called here receives no
      // stream or index.
      oP.UpdateToken(tok.Value, tok.State);
    }
  }
}
