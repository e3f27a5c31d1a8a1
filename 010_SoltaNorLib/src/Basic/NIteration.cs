/*
 * Steps through an enumerable received on the iterable input, one element per step trigger, and
 * emits each element on item and its sample index on index. Both outputs are tagged with a Stream
 * created for the current pass. A change of the enumerable's reference, or a reset trigger, drops
 * the enumerator and the stream, so the next step starts a fresh pass under a new stream name.
 * When the enumerator is exhausted, the end output fires and the stream is notified that it has
 * ended.
 */
using System.Collections;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo( "Basis" )]
  public class NIteration : VisualNode
  {
    /// <summary>
    /// All instances share this counter, and it is incremented for each created stream, so stream
    /// names differ, e.g. Iterator_0, Iterator_1.
    /// </summary>
    private static volatile int streamIndex;
    private readonly InPort resetIp;
    private readonly InPort stepIp;
    private readonly InPort listIp;
    private readonly GenericDataTypeManager listDataTypeManager;
    private readonly OutPort itemOp;
    private readonly OutPort endOp;
    private readonly OutPort indexOp;
    private IEnumerable list;
    private Stream stream;
    private IEnumerator enumerator;

    public NIteration()
      : base( true, false )
    {
      resetIp = new InPort( this, "reset" ) { IsMandatory = false };
      stepIp = new InPort( this, "step" );
      listIp = new InPort( this, "iterable" );
      listDataTypeManager = new GenericDataTypeManager( listIp, typeof( System.Collections.Generic.IEnumerable<> ) );
      itemOp = new OutPort( this, "item", listDataTypeManager.GetOutPortProvider( 0 ) );
      endOp = new OutPort( this, "end", typeof(ControlTrigger) );
      indexOp = new OutPort( this, "index", typeof( long ) );
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      listIp.AttachExtension( new PortVisualization( PortOrientation.LEFT ) );
      stepIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 10 ) );
      resetIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 11 ) );
      itemOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT ) );
      indexOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT, 10 ) );
      endOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT, 11 ) );
    }

    public override void Work(TokenSet ts)
    {
      // Take over the given enumerable if it has changed.
      Token part = ts[listIp];
      IEnumerable newListRoot = part.GetValue<IEnumerable>();
      // The comparison is by reference only, so the same collection object modified in place does
      // not restart the pass.
      if ( !ReferenceEquals( newListRoot, list ) )
        UseNewList( newListRoot );

      {
        Token r = ts[resetIp];
        // This runs before the step check, so a reset and a step in the same set restart from the
        // first element.
        if ( resetIp.IsCurrentTokenNew && (int)r.State > 0 )
          ResetCurrentList();
      }

      {
        Token s = ts[stepIp];
        if ( stepIp.IsCurrentTokenNew && (int)s.State > 0 )
        {
          if ( list == null )
            return;

          // The enumerator is created lazily on the first step after a new list or a reset. For a
          // list {a, b}, steps one and two emit a and b, and the third fires end.
          if ( enumerator == null )
          {
            enumerator = list.GetEnumerator();
            stream = new Stream( this, string.Concat( "Iterator_", streamIndex++ ) );
          }

          bool enumeratorMovedNext = enumerator.MoveNext();

          if (enumeratorMovedNext) {
            stream.NotifyNextSample();
            
            indexOp.UpdateToken( new Token( stream.LastPublishedIndex, TokenState.Valid, stream,
              stream.LastPublishedIndex ) );
            itemOp.UpdateToken( new Token( enumerator.Current, TokenState.Valid, stream, stream.LastPublishedIndex ) );
          }
          else
          {
            endOp.UpdateToken( new Token( ControlTrigger.Instance, TokenState.Valid ) );
            stream.NotifyEndOfStream();
          }
        }
      }
    }

    private void UseNewList(IEnumerable newList)
    {
      list = newList;
      ResetCurrentList();
    }

    private void ResetCurrentList()
    {
      stream = null;
      enumerator = null;
    }
  }
}
