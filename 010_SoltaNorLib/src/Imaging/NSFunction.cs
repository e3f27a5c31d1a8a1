/*
 * Graph node that builds a 256-entry byte transfer curve from an input range, an output range and
 * a curve type. Values below the input range map to the lower output, and values from the upper
 * input bound up map to the upper output. Values in between follow a linear or cosine S-shaped
 * ramp. Work rewrites the single trans vector in place and emits it, then requests a repaint so
 * the custom area plots the current curve. The port defaults describe the identity mapping of
 * 0–255 onto 0–255.
 */
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;
using SoltaNor.Types.Base;
using Color=System.Drawing.Color;
using SoltaNor.Lib.Properties;


namespace SoltaNor.Lib.Imaging
  {
  [StaticNodeInfo(typeof(NSFunction), "GetNodeInfo")]
  public class NSFunction : VisualNode
      {
      public static NodeInfoAttribute GetNodeInfo()
        {
        return new NodeInfoAttribute(Resources.NSFunction_Caption, Resources.Group_Imaging, Resources.NSFunction_Description);
        }
      private readonly InPort inMinIP;
      private readonly InPort inMaxIP;
      private readonly InPort outMinIP;
      private readonly InPort outMaxIP;
      private readonly InPort typIP;
      private readonly OutPort transOP;
      /// <summary>
      /// Latest input values, refreshed at the start of each Work call whose state is set;
      /// SFunction reads typ from here.
      /// </summary>
      private byte inMin;
      private byte inMax;
      private byte outMin;
      private byte outMax;
      private SFunctionTyp typ;
      /// <summary>
      /// Curve buffer allocated once with 256 entries and overwritten on every computation.
      /// </summary>
      private readonly Vector<byte> trans;

      
      private const byte IN_MIN_DEF = 0;
      private const byte IN_MAX_DEF = 255;
      private const byte OUT_MIN_DEF = 0;
      private const byte OUT_MAX_DEF = 255;
      private const SFunctionTyp TYP_DEF = SFunctionTyp.Linear;

      public NSFunction() : base(true, false)
        {
         inMinIP = new InPort(this, "inMin", typeof (byte));
         inMaxIP = new InPort(this, "inMax", typeof (byte));
         outMinIP = new InPort(this, "outMin", typeof (byte));
         outMaxIP = new InPort(this, "outMax", typeof (byte));
         typIP = new InPort(this, "typ", typeof (SFunctionTyp));
         transOP = new OutPort(this, "function", typeof(Vector<byte>));
         AttachExtension(new InPortPersistenceExt());
         trans = new Vector<byte>(256, 0);
        }
      public override void OnInitPortDefaults()
        {
        base.OnInitPortDefaults();
        // Each input starts with a valid token holding its default, so the node produces a curve
        // before anything is connected.
        inMinIP.UpdateToken(new Token(IN_MIN_DEF, TokenState.Valid));
        inMaxIP.UpdateToken(new Token(IN_MAX_DEF, TokenState.Valid));
        outMinIP.UpdateToken(new Token(OUT_MIN_DEF, TokenState.Valid));
        outMaxIP.UpdateToken(new Token(OUT_MAX_DEF, TokenState.Valid));
        typIP.UpdateToken(new Token(TYP_DEF, TokenState.Valid));
        }


      protected override void InitVisualization(NodeVisualization nVis)
        {
        nVis.ClientWidth = 64;
        nVis.ClientHeight = 64;
        inMinIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 0));
        inMaxIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 1));
        typIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 2));
        outMinIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 3));
        outMaxIP.AttachExtension(new PortVisualization(PortOrientation.TOP, 4));
        transOP.AttachExtension(new PortVisualization(PortOrientation.BOTTOM, 0));
        }

      public override void Work(TokenSet ts)
        {
        TokenState ss = ts.MinTokenState;
        if (ss == TokenState.NotSet)
          {
          transOP.UpdateTokenNotSet();
          }
        else
          {
          inMin = inMinIP.GetCurrentValue(IN_MIN_DEF);
          inMax = inMaxIP.GetCurrentValue(IN_MAX_DEF);
          outMin = outMinIP.GetCurrentValue(OUT_MIN_DEF);
          outMax = outMaxIP.GetCurrentValue(OUT_MAX_DEF);
          typ = typIP.GetCurrentValue(TYP_DEF);
          //calculate values
          byte ii1 = inMin;
          byte ii2 = inMax;
          byte oo1 = outMin;
          byte oo2 = outMax;
          // If the input bounds are reversed, both ranges are swapped together. With inMin=200,
          // inMax=50, outMin=0 and outMax=255, values below 50 map to 255 and values from 200 up
          // map to 0, which inverts the curve.
          if (inMin > inMax)
            {
            ii1 = inMax;
            ii2 = inMin;
            oo1 = outMax;
            oo2 = outMin;
            }
          byte[] vals = trans;
          // The ranges [0, ii1), [ii1, ii2) and [ii2, 256) cover every index, so nothing from a
          // previous run survives. When ii1 equals ii2 there is no ramp, and the curve is a single
          // step.
          for (int i = 0; i < ii1; i++)
            {
            vals[i] = oo1;
            }
          for (int i = ii2; i < 256; i++)
            {
            vals[i] = oo2;
            }
          //calculate slope
          if (ii1 < ii2)
            {
            double rngI = ii2 - ii1;
            double rngO = oo2 - oo1;
            for (int i = ii1; i < ii2; i++)
              {
              // x runs from 0 to just under 1 across the ramp, and rngO is negative for a falling
              // curve; the byte cast truncates. With a linear ramp mapping 64–192 to 0–255, i=128
              // gives x=0.5 and 127.5, which is stored as 127. The cosine curve gives the same
              // value at the midpoint, but 0.146 instead of 0.25 at x=0.25.
              vals[i] = (byte)(oo1 + SFunction(((double)(i - ii1) / rngI)) * rngO);
              }
            }
          transOP.UpdateToken(new Token(trans));
          }
        // Runs in both branches, so the preview is redrawn even when the output is not set.
        SaveRepaintCustomArea();
        }

      /// <summary>
      /// Maps a fraction in [0, 1] onto [0, 1]. Linear is the identity, and Cosinus uses half a
      /// cosine period, which is flat at both ends.
      /// </summary>
      private double SFunction(double x)
        { 
        if(typ == SFunctionTyp.Cosinus)
          {
          return (1.0 - System.Math.Cos(x * System.Math.PI))/2.0;      
          }
        else
          {
          return x;
          }
        }

      protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
        System.Drawing.Drawing2D.SmoothingMode mm = g.SmoothingMode;
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        g.FillRectangle(Brushes.White, area);
        
        PointF[] poly = new PointF[67];
        for (int i = 0; i < 64; i++)
          {
          // Every fourth table entry is plotted one pixel apart, matching the 64-pixel client
          // width. Values are divided by 4, so 0–255 fits about 64 pixels of height.
          float vv =trans.GetValue(i*4)/4.0f;
          poly[i] = new PointF(area.Left+i, area.Bottom - vv);
          }
        // The last entry is placed at the right edge. The polygon then closes along the bottom
        // edge so the area under the curve is filled.
        poly[64] = new PointF(area.Right, area.Bottom - trans.GetValue(255) / 4.0f);
        poly[65] = new PointF(area.Right, area.Bottom);
        poly[66] = new PointF(area.Left, area.Bottom);
        g.FillPolygon(Brushes.Black, poly);
        // The caller's smoothing mode is restored so that later painting is unaffected.
        g.SmoothingMode = mm;
        }
      }
 }
