using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SoltaNor.Lib.Properties;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo( "Basis" )]
  public class NPortExtender : VisualNode
  {
    private readonly InPort iP;
    private readonly OutPort oP;
    private readonly InPortDataTypeProvider ipDataTypeProv = new InPortDataTypeProvider();

    public NPortExtender()
      : base( true, false )
    {
      iP = new InPort( this, "in", ipDataTypeProv );
      iP.SupportedDataTypeChanged += InPortSupportedDataTypeChangedHandler;
      oP = new OutPort( this, "out" );
      oP.ConnectionChange += OutPortConnectionChangeHandler;
      // Always accepts; the selection limits the source to the inport's current data type, or to
      // no filter when the inport is unconnected.
      oP.CompatibilityChecker = new CompatibilityChecker<InPort>( (InPort port, out Type selection) =>
      {
        // We can assume that this method is not called unless the node is incompatible with the source's other
        // targets. So return an implicit filter that selects only the current supported data types of this node's
        // inport.
        if ( iP.IsConnected() )
        {
          selection = iP.SupportedDataType;
          return true;
        }
        else
        {
          selection = null;
          return true;
        }
      }
      );

      iP.CanHaveQueue = true;
      iP.HasQueue = false;
      IsParallelizable = true;
      Parallelizing = Parallelizing.SingleThreaded;

      AttachExtension( new InPortPersistenceExt() );
    }

    private void InPortSupportedDataTypeChangedHandler(object sender, EventArgs e)
    {
      oP.NotifyTypeSupportChanged();
    }

    private void OutPortConnectionChangeHandler(Port port, int count)
    {
      // The supported type set becomes the intersection of the types accepted by all connected
      // targets.
      IList<Type> supportedDataTypes = ipDataTypeProv.DataTypeList;

      // Sic! Clearing the data type list will reset it immediately without writing back changes.
      // We must reject or commit changes depending on whether there are still any supported types left in the end.
      supportedDataTypes.Clear();

      // Compose the list of supported data types by using all the supported data types of the connected inports in
      // turn. A repeatedly used data type is automatically added only once due to the underlaying data structure of
      // ipDataTypeProv.
      if ( oP.ConnectionCount > 0 )
      {
        // Init the result set with all supported data types of the first connected port preserving order.
        InPort cip = oP.ConnectedPorts[0];
        // The first target's types seed the set in their order, so later removals keep that order.
        foreach ( Type t in cip.SupportedTypes )
          supportedDataTypes.Add( t );
      }

      // Remove all supported data types which are not included by each further connected port.
      for ( int i = 1; i < oP.ConnectionCount; ++i )
      {
        InPort cip = oP.ConnectedPorts[i];
        var support = cip.SupportedTypes;
        // Rejected types are copied to a separate list first because removing while enumerating
        // the live list is not allowed.
        List<Type> rejectedDataTypes = new List<Type>(
          supportedDataTypes.Where( t => !support.Contains( t ) ) );
        foreach ( Type t in rejectedDataTypes )
          supportedDataTypes.Remove( t );
      }

      // Check for any changes...
      HashSet<Type> original = new HashSet<Type>( ipDataTypeProv.SupportedDataTypes );
      // An empty symmetric difference means the set is unchanged, so the pending edit is discarded
      // and no repaint happens.
      original.SymmetricExceptWith( supportedDataTypes );
      if ( original.Count == 0 )
      {
        ipDataTypeProv.RejectChanges();
        return;
      }

      // Committing also covers the case of an empty set, which the custom area then shows in red.
      ipDataTypeProv.CommitChanges();

      SaveRepaintCustomArea();
    }

    public override void Work(TokenSet ts)
    {
      oP.UpdateToken( ts[iP] );
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      base.InitVisualization( nVis );

      nVis.ShowName = false;
      nVis.ClientWidth = 8;
      nVis.ClientHeight = 8;
    }

    protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
    {
      base.PaintCustomArea( g, area, pp );
      // Red marks that the connected targets share no common data type.
      Brush b = ipDataTypeProv.SupportedDataTypes.Length > 0 ? Brushes.White : Brushes.Red;
      g.FillRectangle( b, area );
    }
  }
}
