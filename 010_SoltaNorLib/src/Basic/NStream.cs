/*
 * Passes each incoming token through with its value and state unchanged, but retagged with this
 * node's current Stream and that stream's latest sample index. A token on newStream ends the
 * current stream and opens another, named from streamName plus a counter.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo( "Basis" )]
  public class NStream : VisualNode
  {
    private const string DEF_NAME = "Stream";
    private readonly InPort iP;
    private readonly InPort nameIP;
    private readonly InPort resetIP;
    private readonly OutPort oP;
    
    /// <summary>
    /// This per-instance counter is formatted with six digits, giving names like Stream_000001.
    /// </summary>
    private int streamCnt;
    private Stream stream;
    private readonly object streamLock = new object();

    public NStream()
      : base( true, false )
    {
      iP = new InPort( this, "in" );
      nameIP = new InPort( this, "streamName", typeof(string) ) { IsMandatory = false };
      resetIP = new InPort( this, "newStream" ) { IsMandatory = false };
      oP = new OutPort( this, "out", iP );

      iP.CanHaveQueue = true;
      IsParallelizable = true;

      stream = new Stream( this, string.Format( "{0}_{1:000000}", DEF_NAME, ++streamCnt ) );
    }

    public override void OnInitPortDefaults()
    {
      base.OnInitPortDefaults();

      nameIP.UpdateToken( new Token( DEF_NAME ) );
    }

    public override void Work(TokenSet ts)
    {
      // Because the node is marked parallelizable, the lock keeps the stream swap,
      // NotifyNextSample and the read of LastPublishedIndex together.
      lock ( streamLock )
      {
        // Any new token on this input starts a new stream, whatever its state or value.
        if ( resetIP.IsCurrentTokenNew )
        {
          stream.NotifyEndOfStream();
          stream = new Stream( this, string.Format( "{0}_{1:000000}", nameIP.GetCurrentValue( DEF_NAME ), ++streamCnt ) );
        }

        stream.NotifyNextSample();

        Token inToken = ts[iP];
        oP.UpdateToken( new Token( inToken.Value, inToken.State, stream, stream.LastPublishedIndex ) );
      }
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NStream_pic;

      iP.AttachExtension( new PortVisualization( PortOrientation.LEFT ) );
      nameIP.AttachExtension( new PortVisualization( PortOrientation.LEFT, 10 ) );
      resetIP.AttachExtension( new PortVisualization( PortOrientation.LEFT, 11 ) );
    }
  }
}
