/*
 * Splits a new input token's metadata onto three outputs: its state, its stream and its index,
 * each sent as a value. Every output token carries the input's stream and index.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NTokenInfo: VisualNode
  {
    // Input-Port
    private readonly InPort iP;

    // Ausgange
    private readonly OutPort stateOP;
    private readonly OutPort streamOP;
    private readonly OutPort indexOP;

    public NTokenInfo():base(true, false)
    {
      iP = new InPort(this, "in");

      stateOP = new OutPort(this, "state", 
                            typeof(TokenState));
      streamOP = new OutPort(this, "stream", typeof(Stream));
      indexOP = new OutPort(this, "index", typeof(long));

      Parallelizing = Parallelizing.Synchron;
    }

    public override void Work(TokenSet ts)
    {
      if(!iP.IsCurrentTokenNew)
        return;

      Token t = iP.CurrentToken;
      // The cast passes the state as the token's value argument; a Valid token with index 4 yields
      // the values Valid, its stream and 4.
      stateOP.UpdateToken((object)t.State, t.Stream, t.Index);
      streamOP.UpdateToken(t.Stream, t.Stream, t.Index);
      indexOP.UpdateToken(t.Index, t.Stream, t.Index);

    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NTokenInfo_pic;
    }
  }
}
