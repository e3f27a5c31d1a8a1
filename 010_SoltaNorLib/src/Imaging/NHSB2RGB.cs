/*
 * Graph node that assembles an ARGB image from up to four optional byte matrices holding alpha,
 * hue, saturation and brightness. Work collects the four input tokens and leaves unset inputs out
 * of the state calculation. It sizes the output to the largest width and height among the matrices
 * present, then hands them to Transform, which converts pixel by pixel through HSBColor. A missing
 * alpha becomes opaque, and missing or out-of-range hue, saturation and brightness samples read as
 * 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;
using SoltaNor.Types.Base;
using SoltaNor.Types.Imaging;
using SoltaNor.Lib.Properties;
using AltaRix.UI;


namespace SoltaNor.Lib.Imaging
  {
  [StaticNodeInfo(typeof(NHSB2RGB), "GetNodeInfo")]
  public class NHSB2RGB : VisualNode
  {
    public static NodeInfoAttribute GetNodeInfo()
      {
      return new NodeInfoAttribute(
              Resources.NHSB2RGB_Caption, Resources.Group_Imaging, Resources.NHSB2RGB_Description);
      }
    /// <summary>
    /// Input ports in the fixed order A, H, S, B; Work, Transform and the legend all rely on this
    /// index order.
    /// </summary>
    private readonly InPort[] colorIPs;
    private readonly OutPort argbOP;
    
    
    
    public NHSB2RGB() : base(true, false)
      {
      colorIPs = new InPort[4];
      colorIPs[0] = new InPort(this, "A", typeof (Matrix<byte>));
      colorIPs[1] = new InPort(this, "H", typeof(Matrix<byte>));
      colorIPs[2] = new InPort(this, "S", typeof (Matrix<byte>));
      colorIPs[3] = new InPort(this, "B", typeof (Matrix<byte>));
      // Every input is optional, so the node can run with any subset connected.
      foreach (InPort ip in colorIPs) ip.IsMandatory = false;
      argbOP = new OutPort(this, "ARGB", typeof (ARGBImage));
      IsSynchronizationModeChangeable = true;
      SynchronizationMode = SynchronizationMode.No;
      }

    protected override void InitVisualization(NodeVisualization nVis)
      {
      nVis.ClientWidth = 32;
      nVis.ClientHeight = 40;
      nVis.ShowName = false;
      for (int i = 0; i < colorIPs.Length; i++)
        {
        // Ports are stacked on the left in array order, lining up with the four legend bands drawn
        // by PaintCustomArea.
        colorIPs[i].AttachExtension(new PortVisualization(PortOrientation.LEFT, i));
        }
      argbOP.AttachExtension(new PortVisualization(PortOrientation.RIGHT, 0));
      }

    public override void Work(TokenSet ts)
      {
      List<Token> src = new List<Token>();
      List<string> excluded = new List<string>();
      foreach (InPort ip in colorIPs)
        {
        Token tok = ts[ip];
        src.Add(tok);
        // Unset inputs are collected by name so that the minimum token state is computed only over
        // inputs that carry data.
        if (tok.State == TokenState.NotSet)
          {
          excluded.Add(ip.Name);
          }
        }
      ts.ExcludeFromMinMaxCalculation(excluded.ToArray());
      TokenState state = ts.MinTokenState;
      Matrix<byte>[] channels = new Matrix<byte>[colorIPs.Length];

      bool allNull = true;
      for (int i = 0; i < colorIPs.Length; i++)
        {
        // A missing value comes back as null. If every channel is null, the output is marked not
        // set.
        channels[i] = src[i].GetValue<Matrix<byte>>(null);
        if(channels[i] != null)
          {
          allNull = false;
          }
        }
      if (!allNull)
        {
        int w, h;
        CalcMaxSize(channels, out w, out h);
        if (state == TokenState.NotSet)
          {
          argbOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
          return;
          }
        // A zero width or height, for example when every present matrix is empty, yields an empty
        // image with the current state instead of running Transform.
        if (w == 0 || h == 0)
          {
          argbOP.UpdateToken(new ARGBImage(0, 0, 0), state, ts.StreamOfSet, ts.IndexOfSet);
          return;
          }
        ARGBImage result = Transform(channels, w, h);
        argbOP.UpdateToken(result, state, ts.StreamOfSet, ts.IndexOfSet);
        }
      else
        {
        argbOP.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
        }
      }

    /// <summary>
    /// Finds the widest width and the tallest height separately, skipping nulls. With channels of
    /// 10x20 and 30x5 the result is 30x20, so the two sizes can come from different matrices.
    /// </summary>
    private static void CalcMaxSize(IEnumerable<Matrix<byte>> channels, out int w, out int h)
      {
      int maxW = 0;
      foreach (var channel in channels)
        {
        if(channel != null)
          {
          maxW = Math.Max(maxW, channel.Width);
          }
        }
      w = maxW;
      maxW = 0;
      foreach (var channel in channels)
        {
        if (channel != null)
          {
          maxW = Math.Max(maxW, channel.Height);
          }
        }
      h = maxW;
      }


    private static ARGBImage Transform(Matrix<byte>[] channels, int w, int h)
      {
      Matrix<byte>[] planes = new Matrix<byte>[4];

      //a channel is special case - by default it is 255 - meaning no transparency
      if (channels[0] != null)
        {
        planes[0] = channels[0];
        }
      else
        {
        // Without an alpha input, the alpha plane is a w-by-h matrix of 255, i.e. fully opaque.
        planes[0] = new Matrix<byte>(w, h, 255);
        planes[0].Fill(255);
        }

      byte[][,] dest = new byte[3][,];

      byte[][,] src = new byte[3][,];

      //the rest of the components for default is black
      for (int i = 1; i < planes.Length; i++)
        {
        // src holds the H, S and B inputs (possibly null) and dest the newly allocated R, G and B
        // planes, both indexed 0–2.
        src[i - 1] = channels[i];
        planes[i] = new Matrix<byte>(w, h, 0);
        dest[i - 1] = planes[i];
        }
      bool noHue = src[0] == null;
      bool noSaturation = src[1] == null;
      bool noBrightness = src[2] == null;

      for (int y = 0; y < h; y++)
        {
        for (int x = 0; x < w; x++)
          {
          // Dimension 0 is the x extent. A channel that is absent or smaller than w×h reads 0 at
          // that pixel, so a missing saturation gives grey and a missing brightness gives black.
          // The byte hue already uses HSBColor's 0–255 scale, so H=0, S=255, B=255 produces red
          // (255,0,0).
          int hue = (noHue || x >= src[0].GetLength(0) || y >= src[0].GetLength(1)) ? 0 : src[0][x, y];
          int saturation = (noSaturation || x >= src[1].GetLength(0) || y >= src[1].GetLength(1)) ? 0 : src[1][x, y];
          int brightness = (noBrightness || x >= src[2].GetLength(0) || y >= src[2].GetLength(1)) ? 0 : src[2][x, y];
          HSBColor hsb = new HSBColor(hue, saturation, brightness);
          Color color = hsb.Color;
          dest[0][x, y] = color.R;
          dest[1][x, y] = color.G;
          dest[2][x, y] = color.B;
          }
        }
      return new ARGBImage(planes[0], planes[1], planes[2], planes[3]);
      }


    protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
      {
      // Splits the area into four equal horizontal bands in A, H, S, B port order. They show a
      // hatch for alpha, a full hue cycle from red back to red, a grey-to-red saturation ramp and
      // a black-to-white brightness ramp.
      float h = (area.Height / 4.0f);

      Brush br = new System.Drawing.Drawing2D.HatchBrush(
                      System.Drawing.Drawing2D.HatchStyle.Percent50, Color.Black, Color.White);
      g.FillRectangle(br, area.X, area.Y, area.Width, h);
      br.Dispose();
      ColorTools.DrawGradient(g, new RectangleF(   area.X, (area.Y+(h*1.0f)), area.Width, h), new Color[]{
                              Color.FromArgb(255,   0,   0),
                              Color.FromArgb(255, 255,   0),
                              Color.FromArgb(  0, 255,   0),
                              Color.FromArgb(  0, 255, 255),
                              Color.FromArgb(  0,   0, 255),
                              Color.FromArgb(255,   0, 255),
                              Color.FromArgb(255,   0,   0)});

      ColorTools.DrawGradient(g, new RectangleF(   area.X, (area.Y+(h*2.0f)), area.Width, h), new Color[]{
                              Color.FromArgb(127, 127, 127),
                              Color.FromArgb(255,   0,   0)});

      ColorTools.DrawGradient(g, new RectangleF(   area.X, (area.Y+(h*3.0f)), area.Width, h), new Color[]{
                              Color.Black,
                              Color.White});
      }

    }
  }
