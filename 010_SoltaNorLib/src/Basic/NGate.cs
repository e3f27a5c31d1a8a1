/*
 * Passes the value input on only when a new trigger token arrives whose state is above NotSet. The
 * output takes its value and state from the value port but its stream and index from the trigger,
 * so it joins the trigger's stream.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NGate: VisualNode
  {
    private readonly InPort iPtrigger;
    private readonly InPort iPvalue;

    private readonly OutPort oP;

    public NGate()
      : base(true, false)
    {
      iPtrigger = new InPort(this, "trigger");
      iPvalue = new InPort(this, "value");

      oP = new OutPort(this, "out", iPvalue);

      AttachExtension(new InPortPersistenceExt());
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NGate_pic;

      iPvalue.AttachExtension(new PortVisualization(
                                     PortOrientation.LEFT, 0));
      iPtrigger.AttachExtension(new PortVisualization(
                                     PortOrientation.LEFT, 1));
    }

    public override void Work(TokenSet ts)
    {
      // A new value alone emits nothing; it is only read when the trigger fires.
      if(!iPtrigger.IsCurrentTokenNew)
        return;

      Token tokTrigger = ts[iPtrigger];
      if(tokTrigger.State > TokenState.NotSet)
      {
        var t = ts[iPvalue];
          
        oP.UpdateToken(t.Value, t.State, tokTrigger.Stream,
                       tokTrigger.Index);
      }
    }
  }
}
