/*
 * Produces a Gray color value from a numeric input and shows it as a small painted swatch. The
 * value port starts at 127. Work emits new Gray(v) and records a clamped System.Drawing color, and
 * PaintCustomArea fills the node's 16 by 16 client area with that recorded color. A repaint is
 * requested only when that color changes.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using Emgu.CV;

namespace SoltaNor.Lib.OpenCV
{
  /// <summary>
  /// Erzeugt eine Gray-Farbe.
  /// </summary>  
  [NodeInfo("cvColor_Gray", "OpenCV", "Erzeugt eine Gray-Farbe.")]
  public class NcvColorGray : VisualNode
  {
    private readonly InPort vIP;
    private readonly OutPort colorOP;
    static NcvColorGray()
    {
      ImageConverter.Initialize();
    }
    /// <summary>
    /// Default intensity, used both for the initial port token and as the fallback when the value
    /// token carries no value.
    /// </summary>
    private const double V_DEF = 127.0;
    /// <summary>
    /// The color last recorded for the swatch, kept so that a repaint is requested only when it
    /// actually changes.
    /// </summary>
    private Color currentColor;

    public NcvColorGray()
      : base(true, false)
    {
      currentColor = Color.FromArgb((int)V_DEF, (int)V_DEF, (int)V_DEF);
      vIP = new InPort(this, "value", typeof(double));
      colorOP = new OutPort(this, "color", typeof(Gray));
      this.AttachExtension(new InPortPersistenceExt());
    }

    public override void OnInitPortDefaults()
    {
      base.OnInitPortDefaults();
      // Seeds the value port with a Valid token of 127, which matches the initial swatch color.
      vIP.UpdateToken(new Token(V_DEF, TokenState.Valid));
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      base.InitVisualization(nVis);
      nVis.ShowName = false;
      nVis.ClientWidth = 16;
      nVis.ClientHeight = 16;
    }

    protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
    {
      g.FillRectangle(new SolidBrush(currentColor), area);
    }

    public override void Work(TokenSet ts)
    {
      TokenState state = ts.MinTokenState;

      double v = ts[vIP].GetValue<double>(V_DEF);

      // Any NotSet input makes the output NotSet and paints the swatch black instead of gray.
      if (state != TokenState.NotSet)
      {
        // The emitted Gray gets the raw value, which may lie outside 0 to 255; only the swatch
        // color is clamped.
        colorOP.UpdateToken(new Gray(v), state, ts.StreamOfSet, ts.IndexOfSet);
        UpdateCurrentColor(v);
      }
      else
      {
        colorOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        UpdateCurrentColor(Color.Black);
      }
    }

    /// <summary>
    /// Clamps to the range 0 to 255 and then truncates toward zero, so 300 gives 255, -5 gives 0
    /// and 127.9 gives 127. The result is used for all three RGB channels.
    /// </summary>
    private void UpdateCurrentColor(double v)
    {
      if (v < 0)
        v = 0;
      if (v > 255)
        v = 255;
      UpdateCurrentColor(Color.FromArgb((int)v, (int)v, (int)v));
    }

    private void UpdateCurrentColor(Color newColor)
    {
      // Skips the repaint request when the new color equals the recorded one.
      if (!newColor.Equals(currentColor))
      {
        currentColor = newColor;
        this.SaveRepaintCustomArea();
      }
    }
  }
}
