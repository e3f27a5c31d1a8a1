/*
 * Routes each new input token, unchanged, to one of three outputs by its state: valid, invalid or
 * not set. All three outputs take their type from the input, and only one of them is updated per
 * token.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NStatusSplitter: VisualNode
  {
    // Input-Port
    private readonly InPort iP;

    // Ausgange
    private readonly OutPort validOP;
    private readonly OutPort invalidOP;
    private readonly OutPort notSetOP;

    public NStatusSplitter():base(true, false)
    {
      iP = new InPort(this, "in");

      validOP = new OutPort(this, "validOut", iP);
      invalidOP = new OutPort(this, "invalidOut", iP);
      notSetOP = new OutPort(this, "notSetOut", iP);

      Parallelizing = Parallelizing.Synchron;
    }

    public override void Work(TokenSet ts)
    {
      // Work returns early unless the input token is new, so an unchanged token is not routed
      // again.
      if(!iP.IsCurrentTokenNew)
        return;

      Token tok = iP.CurrentToken;

      switch(tok.State)
      {
        case TokenState.Valid:
          validOP.UpdateToken(tok);
          break;
        case TokenState.Invalid:
          invalidOP.UpdateToken(tok);
          break;
        case TokenState.NotSet:
          notSetOP.UpdateToken(tok);
          break;
      }

    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NStatusSplitter_pic;

      // The outputs are stacked on the right in the order valid, invalid, not set.
      validOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
      invalidOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 1));
      notSetOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 2));
    }
  }
}
