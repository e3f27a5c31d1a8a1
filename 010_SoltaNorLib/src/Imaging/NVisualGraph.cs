using System;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Types.Base;
using SoltaNor.Persistence;
using SoltaNor.Types.Imaging;
using SoltaNor.Types.Converter;
using System.Drawing.Drawing2D;


namespace SoltaNor.Lib.Imaging
{
	/// <summary>
	/// Represents a <see cref="VisualNode"/> that is used to show histogram.
	/// </summary>
	[StaticNodeInfo (typeof (NVisualGraph), "GetNodeInfo")]
  public class NVisualGraph : VisualNode
	{
		private static readonly string CAPTION_DEF = Properties.Resources.NVisualGraph_DefCaption;

		private const int HEIGHT_DEF = 200;
    private const DrawModes DRAW_MODE_DEF = DrawModes.Line;
		private const bool MOVING_MIN_DEF = true;

    private IMDO<double> dist;
    private Bitmap bmp;
    private string caption;
    private int height;

    private readonly Color backColor;
    private readonly Color foreColor;

    #region PORTS & INIT

		/// <summary>
		/// DrawModes nested enumeration.
		/// </summary>
		public enum DrawModes
		{
			/// <summary>
			/// Draw Line.
			/// </summary>
			Line,
			/// <summary>
			/// Draw Filled Line.
			/// </summary>
			Filled,
			/// <summary>
			/// Draw Line and Gradient.
			/// </summary>
			Gradient
		}
    
    #region PORTS
    /// <summary>
    /// Initializes a new instance of the <see cref="NVisualGraph"/> class.
    /// </summary>
    public NVisualGraph ()
      : base (true, false)
    {
      distIP = new SoltaNor.Core.InPort (this, "vector", typeof (IMDO<double>), typeof (IMDO<float>), typeof (IMDO<long>), typeof (IMDO<int>), typeof (IMDO<short>), typeof (IMDO<byte>));
      captionIP = new SoltaNor.Core.InPort (this, "caption", typeof (String));
      heightIP = new SoltaNor.Core.InPort (this, "height", typeof (int));
      mminIP = new SoltaNor.Core.InPort (this, "autoMin", typeof (bool));
      drawModeIP = new SoltaNor.Core.InPort (this, "drawMode", typeof (DrawModes));

      bitmapOP = new SoltaNor.Core.OutPort (this, "graph", typeof (RGBImage));

      backColor = Color.Black;
      foreColor = Color.White;
    }

    /// <summary>
    /// Provides static node information to <see cref="ApplicationTree"/>.
    /// </summary>
    /// <returns>
    /// <see cref="NodeInfoAttribute"/> with startup information.</returns>
    public static new NodeInfoAttribute GetNodeInfo ()
    {
      return new NodeInfoAttribute (
        Properties.Resources.NVisualGraph_Caption,
        Properties.Resources.Group_Imaging,
        Properties.Resources.NVisualGraph_Description);
    }

    /// <summary>
    /// Initializes the default values for all ports of the current node.
    /// This method is called once before <see cref="P:Work"/>.
    /// </summary>
    public override void OnInitPortDefaults ()
    {
      base.OnInitPortDefaults ();

      captionIP.UpdateToken (new Token (CAPTION_DEF));
      heightIP.UpdateToken (new Token (HEIGHT_DEF));
      drawModeIP.UpdateToken (new Token (DRAW_MODE_DEF));
      mminIP.UpdateToken (new Token (MOVING_MIN_DEF));
    }
    #endregion
    #endregion
    #region VISUALIZATION
    /// <summary>
    /// Initializes the visualization of the current node and its ports.
    /// This method is called once before <see cref="P:BeginPaint"/>.
    /// </summary>
    /// <param name="nVis">The <see cref="NodeVisualization"/> of the current node.</param>
    protected override void InitVisualization (NodeVisualization nVis)
    {
      nVis.ClientWidth = 64;
      nVis.ClientHeight = 40;
      nVis.ShowName = false;

      captionIP.AttachExtension (new PortVisualization (PortOrientation.TOP, 1));
      heightIP.AttachExtension (new PortVisualization (PortOrientation.TOP, 2));
      mminIP.AttachExtension (new PortVisualization (PortOrientation.TOP, 3));
      drawModeIP.AttachExtension (new PortVisualization (PortOrientation.TOP, 4));
    }
    #endregion

    #region WORK
    private readonly InPort distIP;
    private readonly InPort captionIP;
    private readonly InPort heightIP;
    private readonly InPort mminIP;
    private readonly InPort drawModeIP;
    
    private readonly OutPort bitmapOP;

    private DrawModes drawMode;
		private bool movingMin;

		private void ConvertDistribution (Token distT)
		{
			// With no resolved input type the vector cannot be converted and the node draws
			// nothing new.
			if (distIP.SupportedDataType == null)
			{
				dist = null;
				return;
			}
			Type t = MDOConverter.GetFirstGenericParameter (distIP.SupportedDataType);
			if (t != null)
			{
				// Whatever numeric element type arrives is converted to double so min, max and
				// scaling need only one code path.
				dist = (IMDO<double>)MDOConverter.Convert (MDOConverter.GetNumericConst (t), NumericDataType.Double, distT.Value);
			}
			else
			{
				dist = null;
			}
		}
    /// <summary>
    /// This method contains the core functionality of the node and is called whenever
    /// output needs to be calculated.
    /// </summary>
    /// <param name="ts">The current set of input <see cref="Token"/>.</param>
    public override void Work (TokenSet ts)
    {
      TokenState state = ts.MinTokenState;
			
			Token distT = ts[distIP];

      if (state == TokenState.NotSet)
				bitmapOP.UpdateTokenNotSet (distT.Stream, distT.Index);
			else
      {
				ConvertDistribution (distT);

				if (dist != null)
        {
          height = ts[heightIP].GetValue (HEIGHT_DEF);
          caption = ts[captionIP].GetValue<string> (CAPTION_DEF);
					movingMin = ts[mminIP].GetValue (true);
					drawMode = ts[drawModeIP].GetValue (DrawModes.Line);

          int h = height;
					int w = dist.GetSize (1);

          int bw = 50;
          int bh = 18;

          int dw = 8;

          // The bitmap adds a 50-pixel left margin for the min/max labels, an 18-pixel strip under
          // the plot and 8 pixels on the right; 100 samples at height 200 give 158 x 218.
          bmp = new Bitmap (w + bw + dw, h + bh, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

          Graphics gr = Graphics.FromImage (bmp);
          Pen pen = new Pen (foreColor);
          Brush brush = new SolidBrush (foreColor);
					Brush brushGrad = null;
					Font font = new Font ("Tahoma", 8f);

          gr.Clear (backColor);

          double min = movingMin ? NumericTools.Min<double> (dist) : 0;
					double max = NumericTools.Max<double> (dist);

          double range = max - min;

          // One column per sample, so the plot width follows the vector length.
          float[] v = new float[w];
          for (int i = 0; i < w; i++)
          {
						double val = dist.GetValue (i);
						// Without auto-min the baseline is 0, so negative values are lifted to the
						// baseline instead of drawing below the axis.
						if (!movingMin && val < 0) 
							val = 0;
            // Values map to 0..h pixels relative to min; when all values are equal, range is zero
            // and the division gives NaN or infinity before the int cast.
            v[i] = (int)((val - min) / range * h);
          }

          for (int i = 0; i < w; i++)
          {
						// Samples at the baseline are skipped in every mode, so a Line segment is
						// drawn only when the current value is above zero.
						if (v[i] > 0)
						{
							if (drawMode == DrawModes.Line)
							{
								if (i > 0)
									gr.DrawLine (pen, bw + i - 1, h - v[i - 1], bw + i, h - v[i]);
							}
							else if (drawMode == DrawModes.Filled)
							{
								gr.FillRectangle (brush, bw + i, h - v[i], 1, v[i]);
							}
							else if (drawMode == DrawModes.Gradient)
							{
								// The gradient runs from the baseline up to this column's top, so
								// every bar shades from background to foreground regardless of its
								// height.
								brushGrad = new LinearGradientBrush (new PointF (0, h), new PointF (0, h - v[i]), backColor, foreColor);
								gr.FillRectangle (brushGrad, bw + i, h - v[i], 1, v[i]);
								brushGrad.Dispose ();
							}

						}
          }
          
          gr.DrawString (max.ToString (), font, brush, 2, 2);
          gr.DrawString (min.ToString (), font, brush, 2, h - bh);
          gr.DrawString ((0).ToString (), font, brush, bw + 2, h + 2);
          gr.DrawString (caption, font, brush, bw * 2 + 8, h + 2);
					// The right axis label is the last sample index, placed 30 pixels left of the
					// plot's right edge.
					gr.DrawString ((dist.GetSize(1)-1).ToString (), font, brush, bw + w - 30, h + 2);
          
          gr.DrawLine (pen, 0, h, w + bw + dw, h);
          gr.DrawLine (pen, bw - 1, 0, bw - 1, h + bh);
          gr.DrawLine (pen, bw + w, 0, bw + w, h + bh);
          gr.Dispose ();
          pen.Dispose ();
          brush.Dispose ();
          font.Dispose ();
        }

				// When the vector could not be converted, the previous bitmap (or null) is sent
				// again.
				bitmapOP.UpdateToken (new Token (new RGBImage (bmp), state, distT.Stream, distT.Index));
      }
      
      // The node preview is refreshed even when the input is unset.
      SaveRepaintCustomArea ();
    }

    /// <summary>
    /// Paints the custom area.
    /// </summary>
    /// <param name="g">The graphics.</param>
    /// <param name="area">The area to draw.</param>
		/// <param name="pp">The paint properties.</param>
    protected override void PaintCustomArea (Graphics g, RectangleF area, IPaintProperties pp)
    {
      // With no graph yet the preview shows a red cross.
      if (bmp != null)
        g.DrawImage (bmp, area);
      else
      {
        Pen p = new Pen (Color.Red, 1);
        g.DrawLine (p, area.X, area.Y, area.X + area.Width, area.Y + area.Height);
        g.DrawLine (p, area.X + area.Width, area.Y, area.X, area.Y + area.Height);
        p.Dispose ();
      }
    }
    #endregion
    #region PERSISTENCE

    /// <summary>
    /// This method is called when the node should be persisted. The node can
    /// decide itself what information is persisted and how it is done.
    /// </summary>
    /// <param name="pw">The <see cref="IPropertyWriter"/> that is used to store node properties.</param>
    public override void OnStore (IPropertyWriter pw)
    {
      base.OnStore (pw);

      // only store node relevant properties.
      // port information will be stored automatically by
      // core
      pw.WriteProperty ("caption", caption);
      pw.WriteProperty ("height", height);
			pw.WriteProperty ("automin", movingMin);
			pw.WritePropertyEnum ("drawMode", drawMode);
    }

    /// <summary>
    /// This method is called when the node should be restored. The node can
    /// decide itself what information is restored and how it is done.
    /// </summary>
    /// <param name="pr">The <see cref="IPropertyReader"/> that is used to read node properties.</param>
    public override void OnRestore (IPropertyReader pr)
    {
      // restore inherited properties before
      base.OnRestore (pr);

      // Restored values go into the input ports as tokens, so they act as the new port defaults.
      captionIP.UpdateToken (new Token (pr.ReadPropertyAsString ("caption", CAPTION_DEF)));
      heightIP.UpdateToken (new Token (pr.ReadPropertyAsInt32 ("height", HEIGHT_DEF)));
			mminIP.UpdateToken (new Token (pr.ReadPropertyAsBoolean ("automin", MOVING_MIN_DEF)));
			drawModeIP.UpdateToken (new Token (pr.ReadPropertyAsEnum ("drawMode", DRAW_MODE_DEF, typeof (DrawModes))));
    }
    #endregion
	}
}
