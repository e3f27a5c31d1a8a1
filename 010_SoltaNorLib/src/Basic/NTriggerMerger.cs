/*
 * Fires a ControlTrigger on its output each time Work runs; the values arriving on a and b are
 * never read.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [StaticNodeInfo( typeof(NTriggerMerger), "GetNodeInfo" )]
  public class NTriggerMerger : VisualNode
  {
    public static NodeInfoAttribute GetNodeInfo()
    {
      return new NodeInfoAttribute( Resources.NTriggerMerger_Caption, Resources.Group_Basis,
        Resources.NTriggerMerger_Description );
    }

    private readonly InPort iPa;
    private readonly InPort iPb;
    private readonly OutPort oP;

    public NTriggerMerger()
      : base( true, false )
    {
      iPa = new InPort( this, "a" );
      iPb = new InPort( this, "b" );
      oP = new OutPort( this, "out", typeof( ControlTrigger ) );
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NMerger_pic;

      iPa.AttachExtension( new PortVisualization( PortOrientation.LEFT ) );
      iPb.AttachExtension( new PortVisualization( PortOrientation.LEFT, 1 ) );
    }

    public override void Work(TokenSet ts)
    {
      // The trigger carries the stream and index of the incoming token set, which keeps the output
      // at the same stream and sample position as the input that caused it.
      oP.UpdateToken( ControlTrigger.Instance, ts.StreamOfSet, ts.IndexOfSet );
    }
  }
}
