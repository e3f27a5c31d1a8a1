using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using VectorByte = SoltaNor.Types.Base.Vector<byte>;


namespace SoltaNor.Lib.Imaging
{
  /// <summary>
  /// Represents a <see cref="T:SoltaNor.Ext.Visual.VisualNode"/> that is used to cut a light profile between two points.
  /// </summary>
  [StaticNodeInfo (typeof (NLightCut), "GetNodeInfo")]
  public class NLightCut : VisualNode
  {
    #region INIT & PORTS

    /// <summary>
    /// Initializes a new instance of the <see cref="NLightCut"/> class.
    /// </summary>
    public NLightCut ()
      : base (true, false)
    {
      srcIP = new InPort (this, "image", typeof (IMDO<Byte>));
      p1IP = new InPort (this, "point1", typeof (Point));
      p2IP = new InPort (this, "point2", typeof (Point));
      cutOP = new OutPort (this, "cut", typeof (VectorByte));

      AttachExtension (new InPortPersistenceExt ());
    }

    /// <summary>
    /// Provides static node information to <see cref="ApplicationTree"/>.
    /// </summary>
    /// <returns>
    /// <see cref="NodeInfoAttribute"/> with startup information.</returns>
    public static new NodeInfoAttribute GetNodeInfo ()
    {
      return new NodeInfoAttribute (
        Properties.Resources.NLightCut_Caption,
        Properties.Resources.Group_Imaging,
        Properties.Resources.NLightCut_Description);
    }

    /// <summary>
    /// Initializes the default values for all ports of the current node.
    /// This method is called once before <see cref="P:Work"/>.
    /// </summary>
    public override void OnInitPortDefaults ()
    {
      base.OnInitPortDefaults ();

      // Both defaults are the origin, so an unconnected node yields a zero-length line and a null
      // cut.
      p1IP.UpdateToken (new Token (DEF_POINT1));
      p2IP.UpdateToken (new Token (DEF_POINT2));
    }

    private readonly InPort srcIP;
    private readonly InPort p1IP;
    private readonly InPort p2IP;
    private readonly OutPort cutOP;
    #endregion

    private readonly Point DEF_POINT1 = new Point (0, 0);
    private readonly Point DEF_POINT2 = new Point (0, 0);

    private IMDO<Byte> src;
    private Point p1 = new Point (0, 0);
    private Point p2 = new Point (0, 0);

    private VectorByte dist;

    private void BuildDist ()
    {
      byte[] t = null;

      if (src != null)
      {

        // Both points are clamped into the image first, so GetValue is only called with in-range
        // coordinates.
        p1 = CheckPoint (p1);
        p2 = CheckPoint (p2);

        // Sample count is the Euclidean length truncated to an int, e.g. (0,0) to (3,4) gives 5
        // samples; points closer than one pixel give 0 and no profile.
        int distSize = (int)Math.Sqrt (Math.Pow (p1.X - p2.X, 2) + Math.Pow (p1.Y - p2.Y, 2));
        if (distSize > 0)
        {
          // Per-sample step along each axis, so sample i sits i pixels along the line; (0,0) to
          // (3,4) steps by 0.6 and 0.8.
          double distX = (double)(p2.X - p1.X) / (double)distSize;
          double distY = (double)(p2.Y - p1.Y) / (double)distSize;
          t = new VectorByte (distSize, 0);

          for (int i = 0; i < distSize; i++)
          {
            // The offset is truncated towards zero, not rounded, and the last sample stops one
            // step short of p2, so p2 itself is never read.
            int x = p1.X + (int)(distX * i);
            int y = p1.Y + (int)(distY * i);
            t[i] = src.GetValue (x, y);
          }

        } // if

      }

      // When no profile can be built and none existed before, dist stays null; otherwise a failed
      // build replaces the previous profile with null.
      if (t != null || dist != null)
        dist = t;
    }

    /// <summary>
    /// Clamps a point to 0..width-1 and 0..height-1 using dimensions 1 and 2 of the source; needs
    /// src to be non-null.
    /// </summary>
    private Point CheckPoint (Point p)
    {
      int w = src.GetSize (1);
      int h = src.GetSize (2);

      if (p.X < 0) p.X = 0;
      if (p.X >= w) p.X = w - 1;
      if (p.Y < 0) p.Y = 0;
      if (p.Y >= h) p.Y = h - 1;
      return p;
    }
    #region VISUALIZATION
    /// <summary>
    /// Initializes the visualization of the current node and its ports.
    /// This method is called once before <see cref="P:BeginPaint"/>.
    /// </summary>
    /// <param name="nVis">The <see cref="NodeVisualization"/> of the current node.</param>
    protected override void InitVisualization (NodeVisualization nVis)
    {
      srcIP.AttachExtension (new PortVisualization (PortOrientation.LEFT, 1));
      p1IP.AttachExtension (new PortVisualization (PortOrientation.TOP, 1));
      p2IP.AttachExtension (new PortVisualization (PortOrientation.TOP, 2));
      cutOP.AttachExtension (new PortVisualization (PortOrientation.RIGHT, 1));
    }
    #endregion
    #region WORK

    /// <summary>
    /// This method contains the core functionality of the node and is called whenever
    /// output needs to be calculated.
    /// </summary>
    /// <param name="ts">The current set of input <see cref="Token"/>.</param>
    public override void Work (TokenSet ts)
    {
      TokenState ms = ts.MinTokenState;
      // With any input unset the output is marked unset and the stored profile is left as it was.
      if (ms == TokenState.NotSet)
      {
        cutOP.UpdateTokenNotSet (ts.StreamOfSet, ts.IndexOfSet);
        return;
      }

      src = ts[srcIP].GetValue<IMDO<Byte>> (null);

      if (src != null)
      {
        p1 = ts[p1IP].GetValue<Point> (DEF_POINT1);
        p2 = ts[p2IP].GetValue<Point> (DEF_POINT2);

        BuildDist ();
        cutOP.UpdateToken (dist, ms, ts.StreamOfSet, ts.IndexOfSet);
      }

      else
        cutOP.UpdateTokenNotSet (ts.StreamOfSet, ts.IndexOfSet);
    }
    #endregion
  }
}
