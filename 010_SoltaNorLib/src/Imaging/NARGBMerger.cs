using System;
using System.Drawing;
using System.Collections.Generic;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using MatrixOfByte = SoltaNor.Types.Base.Matrix<byte>;
using System.Drawing.Drawing2D;


namespace SoltaNor.Lib.Imaging
{
  /// <summary>
  /// Represents a <see cref="T:SoltaNor.Ext.Visual.VisualNode"/> that is used to merge A, R, G and B channels into an ARGB image.
  /// </summary>
  [StaticNodeInfo (typeof (NARGBMerger), "GetNodeInfo")]
  public class NARGBMerger : VisualNode
  {
    #region INIT & PORTS

    /// <summary>
    /// Initializes a new instance of the <see cref="NARGBMerger"/> class.
    /// </summary>
    public NARGBMerger ()
      : base (true, false)
    {
      colorIPs = new SoltaNor.Core.InPort [4];
      colorIPs[0] = new SoltaNor.Core.InPort (this, "A", typeof (MatrixOfByte));
      colorIPs[1] = new SoltaNor.Core.InPort (this, "R", typeof (MatrixOfByte));
      colorIPs[2] = new SoltaNor.Core.InPort (this, "G", typeof (MatrixOfByte));
      colorIPs[3] = new SoltaNor.Core.InPort (this, "B", typeof (MatrixOfByte));

      foreach (SoltaNor.Core.InPort ip in colorIPs) ip.IsMandatory = false;
      argbOP = new SoltaNor.Core.OutPort (this, "ARGB", typeof (ARGBImage));
      
      // The user may change the synchronization mode; minimal-token mode is the starting value.
      IsSynchronizationModeChangeable = true;
      SynchronizationMode = SynchronizationMode.No;
    }

    /// <summary>
    /// Provides static node information to <see cref="ApplicationTree"/>.
    /// </summary>
    /// <returns>
    /// <see cref="NodeInfoAttribute"/> with startup information.</returns>
    public static new NodeInfoAttribute GetNodeInfo ()
    {
      return new NodeInfoAttribute (
        Properties.Resources.NARGBMerger_Caption,
        Properties.Resources.Group_Imaging,
        Properties.Resources.NARGBMerger_Description);
    }
    
    private readonly SoltaNor.Core.InPort[] colorIPs;
    private readonly SoltaNor.Core.OutPort argbOP;
    #endregion
    #region VISUALIZATION
    /// <summary>
    /// Initializes the visualization of the current node and its ports.
    /// This method is called once before <see cref="P:BeginPaint"/>.
    /// </summary>
    /// <param name="nVis">The <see cref="NodeVisualization"/> of the current node.</param>
    protected override void InitVisualization (NodeVisualization nVis)
    {
      nVis.ClientWidth = 32;
      nVis.ClientHeight = 40;
      nVis.ShowName = false;

      for (int i = 0; i < colorIPs.Length; i++)
        colorIPs[i].AttachExtension (new PortVisualization (PortOrientation.LEFT, i));

      argbOP.AttachExtension (new PortVisualization (PortOrientation.RIGHT, 0));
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
      List<Token> cs = new List<Token> ();
      List<string> exInputs = new List<string> ();

      foreach (SoltaNor.Core.InPort ip in colorIPs)
      {
        Token c = ts[ip];
        cs.Add (c);
        if (c.State == TokenState.NotSet)
          exInputs.Add (ip.Name);
      }
      // Unset channels are left out of the minimum-state calculation, so one missing channel does
      // not mark the whole output unset.
      ts.ExcludeFromMinMaxCalculation (exInputs.ToArray ());

      TokenState ms = ts.MinTokenState;

      MatrixOfByte[] ms2 = new MatrixOfByte[colorIPs.Length];

      bool allNull = true;
      for (int i = 0; i < colorIPs.Length; i++)
      {
        ms2[i] = cs[i].GetValue<MatrixOfByte> (null);
        if (ms2[i] != null)
          allNull = false;
      }

      // The output is produced as long as at least one channel is present; only all four missing
      // gives an unset result.
      if (!allNull)
      {
        int w, h;
        // Missing channels take the largest width and height found among the present ones, so a
        // 640x480 R with a 320x240 G makes missing planes 640x480.
        CalcMaxSize (ms2, out w, out h);
        
        for (int i = 0; i < ms2.Length; i++)
        {
          if (ms2[i] == null) 
          {
            // A missing colour channel becomes all zeros; a missing alpha channel becomes 255, so
            // the result is opaque rather than invisible.
            ms2[i] = new MatrixOfByte (w, h, 0);
            if (i == 0) ms2[i].Fill (255);
          }
        }

        argbOP.UpdateToken (
         new Token (new ARGBImage (ms2[0], ms2[1], ms2[2], ms2[3]), ms, ts.StreamOfSet, ts.IndexOfSet));
      }

      else
        argbOP.UpdateTokenNotSet (ts.StreamOfSet, ts.IndexOfSet);
    }

    /// <summary>
    /// Width and height are maximised separately, so channels of different shapes can give a size
    /// no single channel has; with no non-null channel both are 0.
    /// </summary>
    private static void CalcMaxSize (IEnumerable<MatrixOfByte> channels, out int w, out int h)
    {
      int ww = 0;
      foreach (MatrixOfByte c in channels)
        if (c != null)
          ww = Math.Max (ww, c.Width);
      w = ww;

      ww = 0;
      foreach (MatrixOfByte c in channels)
        if (c != null)
          ww = Math.Max (ww, c.Height);
      h = ww;
    }
    #endregion
    #region PAINT CUSTOM AREA

    /// <summary>
    /// Paints the custom area.
    /// </summary>
    /// <param name="g">The graphics.</param>
    /// <param name="area">The area to draw.</param>
    /// <param name="pp">The paint properties.</param>
    protected override void PaintCustomArea (Graphics g, RectangleF area, IPaintProperties pp)
    {
      
      // The preview is split into four equal bands for A, R, G and B, top to bottom, matching the
      // port order.
      float w = area.Height / 4;
      
      // A
      Brush b = new HatchBrush (HatchStyle.Percent50, Color.Black, Color.White);
      g.FillRectangle (b, area.X, area.Y , area.Width, w);
      b.Dispose ();
      
      // R
      ColorTools.DrawGradient (g, new RectangleF (area.X, area.Y + w, area.Width, w),
        new Color[2] { Color.Black, Color.FromArgb (255, 0, 0) });
      
      // G
      ColorTools.DrawGradient (g, new RectangleF (area.X, area.Y + w * 2, area.Width, w),
        new Color[2] { Color.Black, Color.FromArgb (0, 255, 0) });

      // B
      ColorTools.DrawGradient (g, new RectangleF (area.X, area.Y + w * 3, area.Width, w),
        new Color[2] { Color.Black, Color.FromArgb (0, 0, 255) });
    }
    #endregion
  }
}
