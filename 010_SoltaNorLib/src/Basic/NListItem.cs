/*
 * Holds a cursor into a list received on the iterable input and moves it by the toBegin, forward,
 * backward, toEnd and indexIn inputs. It publishes the current position on indexOut and the
 * element at that position on item, while count follows each newly arrived list. Whenever the
 * position changes or a new list arrives, it publishes a sample tagged with a lazily created
 * Stream. When no position is valid, outOfRange fires instead and the stream is ended and dropped,
 * so leaving the range and re-entering it starts a new stream.
 */
using System;
using System.Collections;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo( "Basis" )]
  public class NListItem : VisualNode
  {
    private static volatile int streamIndex;
    private readonly InPort toBeginIp;
    private readonly InPort forwardIp;
    private readonly InPort backwardIp;
    private readonly InPort toEndIp;
    private readonly InPort indexIp;
    private readonly InPort listIp;
    private readonly GenericDataTypeManager listDataTypeManager;
    private readonly OutPort itemOp;
    private readonly OutPort outOfRangeOp;
    private readonly OutPort indexOp;
    private readonly OutPort countOp;
    private IList list;
    private IEnumerable listRoot;
    private Stream stream;
    /// <summary>
    /// Null means there is no current position: before the first move, after a new list, or after
    /// moving past either end.
    /// </summary>
    private int? index;

    public NListItem()
      : base( true, false )
    {
      toBeginIp = new InPort( this, "toBegin" ) { IsMandatory = false };
      forwardIp = new InPort( this, "forward" ) { IsMandatory = false };
      backwardIp = new InPort( this, "backward" ) { IsMandatory = false };
      toEndIp = new InPort( this, "toEnd" ) { IsMandatory = false };
      indexIp = new InPort( this, "indexIn", typeof( int ) ) { IsMandatory = false };
      listIp = new InPort( this, "iterable" );
      listDataTypeManager = new GenericDataTypeManager( listIp, typeof( System.Collections.Generic.IEnumerable<> ) );
      itemOp = new OutPort( this, "item", listDataTypeManager.GetOutPortProvider( 0 ) );
      outOfRangeOp = new OutPort( this, "outOfRange", typeof(ControlTrigger) );
      indexOp = new OutPort( this, "indexOut", typeof( int ) );
      countOp = new OutPort( this, "count", typeof( int ) );
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      listIp.AttachExtension( new PortVisualization( PortOrientation.LEFT ) );
      toBeginIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 1 ) );
      forwardIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 2 ) );
      backwardIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 3 ) );
      toEndIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 4 ) );
      indexIp.AttachExtension( new PortVisualization( PortOrientation.LEFT, 5 ) );
      itemOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT ) );
      indexOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT, 1 ) );
      countOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT, 2 ) );
      outOfRangeOp.AttachExtension( new PortVisualization( PortOrientation.RIGHT, 3 ) );
    }

    public override void Work(TokenSet ts)
    {
      // This snapshot is used at the end so that output is published only when a command actually
      // changed the position.
      int? prev_index = index;
      bool newList = false;

      Token part = ts[listIp];
      if ( listIp.IsCurrentTokenNew )
      {
        // Validate list (this does not discover deeper inconsistencies, e.g. whether a current list is modified
        // while the consumer is working with it).
        IEnumerable newListRoot = part.GetValue<IEnumerable>();
        if ( !ReferenceEquals( newListRoot, listRoot ) )
        {
          listRoot = newListRoot;
          UseNewList( newListRoot );
          newList = true;
          TraceVerbose( 0, "NewList" );
          if ( list != null )
            countOp.UpdateToken( list.Count );
          else
            countOp.UpdateTokenNotSet();
        }
      }

      if ( list == null )
      {
        // Without a list having been defined at least once (or due to some reason one shouldn't admit) there is
        // nothing to do.
        return;
      }

      {
        // Commands are applied in the order toBegin, forward, backward, toEnd, indexIn, so when
        // several arrive in one set, the later ones act on the result of the earlier ones.
        Token t = ts[toBeginIp];
        if ( toBeginIp.IsCurrentTokenNew && (int) t.State > 0 )
        {
          TraceVerbose( 0, "Begin" );
          if ( list.Count > 0 )
            index = 0;
          else
            index = null;
        }
      }

      {
        Token t = ts[forwardIp];
        if ( forwardIp.IsCurrentTokenNew && (int) t.State > 0 )
        {
          TraceVerbose( 0, "Forward" );
          // Moving forward from the last element leaves the range: with Count 3, index 2 becomes
          // null, and a further forward from null re-enters at 0.
          if ( index != null )
            index = index.Value >= list.Count - 1 ? (int?) null : index.Value + 1;
          else
          {
            if ( list.Count > 0 )
              index = 0;
          }
        }
      }

      {
        Token t = ts[backwardIp];
        if ( backwardIp.IsCurrentTokenNew && (int) t.State > 0 )
        {
          TraceVerbose( 0, "Backward" );
          // Backward mirrors forward: from 0 it leaves the range, and from null it enters at the
          // last element.
          if ( index != null )
            index = index.Value <= 0 ? (int?) null : index.Value - 1;
          else
          {
            if ( list.Count > 0 )
              index = list.Count - 1;
          }
        }
      }

      {
        Token t = ts[toEndIp];
        if ( toEndIp.IsCurrentTokenNew && (int) t.State > 0 )
        {
          TraceVerbose( 0, "End" );
          if ( list.Count > 0 )
            index = list.Count - 1;
          else
            index = null;
        }
      }

      {
        Token i = ts[indexIp];
        // An explicit index outside 0..Count-1, such as 5 for Count 3, clears the position, while
        // a null value or an empty list leaves it untouched.
        if ( indexIp.IsCurrentTokenNew && (int) i.State > 0 && list.Count > 0 &&
          i.Value != null )
        {
          int ix = i.GetValue<int>();
          TraceVerbose( 0, "Index: " + ix );
          if ( ix >= 0 && ix < list.Count )
            index = ix;
          else
            index = null;
        }
      }

      // A new list always publishes, and since UseNewList clears the index, a new list with no
      // command in the same set fires outOfRange.
      if ( index != prev_index || newList )
      {
        if ( index != null )
        {
          if ( stream == null )
            stream = new Stream( this, string.Concat( "ListItem_", streamIndex++ ) );

          stream.NotifyNextSample();

          indexOp.UpdateToken( new Token( index.Value, TokenState.Valid, stream, stream.LastPublishedIndex ) );
          itemOp.UpdateToken( new Token( list[index.Value], TokenState.Valid, stream, stream.LastPublishedIndex ) );
        }
        else
        {
          outOfRangeOp.UpdateToken( new Token( ControlTrigger.Instance, TokenState.Valid ) );
          if ( stream != null )
            stream.NotifyEndOfStream();
          // Dropping the stream makes the next valid position create a new one with a fresh name.
          stream = null;
        }
      }
    }

    private void UseNewList(IEnumerable newList)
    {
      if ( newList == null )
      {
        list = null;
        stream = null;
        index = null;
      }
      else
      {
        // An IList is kept by reference, so later changes to it are seen. Any other enumerable is
        // copied once into an ArrayList, which gives indexed access to a snapshot.
        if (newList is IList)
          list = (IList)newList;
        else {
          list = new ArrayList();
          foreach (object e in newList)
            list.Add(e);
        }

        stream = null;
        index = null;
      }
    }
  }
}
