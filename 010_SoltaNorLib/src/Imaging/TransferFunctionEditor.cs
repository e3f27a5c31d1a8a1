/*
 * Keeps a curve of 256 byte values, one output level per input level, shows it and lets the user
 * edit it. Mouse drags on the curve panel set single entries and fill gaps between successive drag
 * points, while each button rewrites the whole table with a preset or a transform. Every edit is
 * followed by RefreshGUI, which copies the table into a one-row grayscale bitmap for the result
 * strip and repaints, and then by the ValuesChanged event. Assigning Values refreshes the display
 * but does not raise the event.
 */
namespace SoltaNor.Lib.Imaging
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Drawing.Drawing2D;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using SoltaNor.Types.Base;

  /// <summary>
  /// Zur graphischen Anzeige und Modifikation einer Transferfunktion.
  /// </summary>
  public partial class TransferFunctionEditor : UserControl
  {
    private Vector<byte> values;
    /// <summary>
    /// (-1, -1) marks that the current drag has no earlier point yet; UpdatePoint skips gap filling
    /// while it holds this value.
    /// </summary>
    private Point lastLocation = new Point(-1, -1);
    private bool mouseIsDown;
    private Brush brushScalaIn;
    private Brush brushScalaOut;
    private Bitmap resultScalaBmp;
    private EventHandler valuesChangedHandler;

    /// <summary>
    /// 33 normalized Gaussian weights used by the smoothing button as a convolution kernel.
    /// </summary>
    private static readonly double[] gauss;

    public event EventHandler ValuesChanged
    {
      // Synchronized locks the instance, so concurrent subscribe and unsubscribe calls cannot lose
      // a handler.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        valuesChangedHandler += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        valuesChangedHandler -= value;
      }
    }

    /// <summary>
    /// Weights are exp(-0.025·dx²) for dx from -16 to 16, giving 1 at the centre and about
    /// exp(-6.4) at the ends; dividing by their sum makes them add to 1, so smoothing a flat curve
    /// leaves it unchanged.
    /// </summary>
    static TransferFunctionEditor()
    {
      double sum = 0;
      gauss = new double[33];
      for (int idx = 0; idx < gauss.Length; idx++)
      {
        double dx = idx -16;
        gauss[idx] = Math.Exp(-0.025 * dx * dx);
        sum += gauss[idx];
      }
      for (int idx = 0; idx < gauss.Length; idx++)
      {
        gauss[idx] = gauss[idx] / sum;
      }
    }

    /// <summary>
    /// Initialisiert eine neue Instanz von TransferFunctionEditor.
    /// </summary>
    public TransferFunctionEditor()
    {
      InitializeComponent();
      // Must run after InitializeComponent, because the brushes are sized from the client
      // rectangles of the panels created there.
      InitializeGraphicsTools();
    }

    public Vector<byte> Values
    {
      get { return values; }
      // Only repaints; ValuesChanged is raised solely by edits made inside the control.
      set { values = value; RefreshGUI(); }
    }

    private void RefreshGUI()
    {
      UpdateResultBitmap();
      panelCurve.Invalidate();
      scalaResult.Invalidate();
    }


    private void OnValuesChanged()
    {
      if (valuesChangedHandler != null)
        valuesChangedHandler(this, EventArgs.Empty);
    }


    private void InitializeGraphicsTools()
    {
      // Create brush gradient
      brushScalaIn = new LinearGradientBrush(scalaInput.ClientRectangle, Color.White, Color.Black, LinearGradientMode.Vertical);
      brushScalaOut = new LinearGradientBrush(scalaOutput.ClientRectangle, Color.Black, Color.White, LinearGradientMode.Horizontal);

      // Create 8-bit bitmap
      resultScalaBmp = new Bitmap(256, 1, PixelFormat.Format8bppIndexed);
      ColorPalette palette = resultScalaBmp.Palette;
      Color[] entries = palette.Entries;
      // Palette index c maps to gray (c, c, c), so raw table bytes copied into the bitmap display
      // directly as their own gray levels.
      for (int c = 0; c < 256; c++)
        entries[c] = Color.FromArgb(c, c, c);
      resultScalaBmp.Palette = palette;
    }


    private void scalaInput_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      g.FillRectangle(brushScalaIn, scalaInput.ClientRectangle);
      g.DrawRectangle(SystemPens.ButtonShadow, scalaInput.ClientRectangle);  // Use a system defined pen to draw the border
    }


    private void scalaOutput_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      g.FillRectangle(brushScalaOut, scalaOutput.ClientRectangle);
      g.DrawRectangle(SystemPens.ButtonShadow, scalaOutput.ClientRectangle);  // Use a system defined pen to draw the border
    }


    private void scalaResult_Paint(object sender, PaintEventArgs e)
    {
      if (values == null)
        return;


      Graphics g = e.Graphics;

      g.InterpolationMode = InterpolationMode.NearestNeighbor;
      // The 256×1 bitmap is stretched vertically with nearest-neighbour sampling, so each table
      // entry becomes a sharp vertical stripe in its gray.
      g.DrawImage(resultScalaBmp, 1, 1, resultScalaBmp.Width, scalaResult.Height + scalaResult.Height / resultScalaBmp.Height);
      g.DrawRectangle(SystemPens.ButtonShadow, scalaResult.ClientRectangle);  // Use a system defined pen to draw the border
    }


    private void panelCurve_Paint(object sender, PaintEventArgs e)
    {
      if (values == null)
        return;

      // Zeichne Gitternetz
      Graphics g = e.Graphics;
      // Grid lines at 1, 33, …, 225, one every 32 levels, offset by one pixel for the border.
      for (int xy = 1; xy <= 256; xy += 32)
      {
        g.DrawLine(Pens.LightGray, 0, xy, 257, xy);
        g.DrawLine(Pens.LightGray, xy, 0, xy, 257);
      }

      // Zeichne Kurve
      for (int x = 0; x < 256; x++)
        g.FillRectangle(Brushes.Black, x + 1, 256 - values[x], 1, 1);

      // Zeichne Rand
      g.DrawRectangle(SystemPens.ButtonShadow, panelCurve.ClientRectangle);
    }


    /// <summary>
    /// Erzeugt aus den Werten (8-Bit Farbwerte) ein neues Ergebnis-Bitmap.
    /// </summary>
    private void UpdateResultBitmap()
    {
      if (values == null)
        return;

      // Ergebnisbitmap aktualisieren
      BitmapData data = resultScalaBmp.LockBits(new Rectangle(0, 0, 256, 1), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
      Marshal.Copy((byte[])values, 0, data.Scan0, values.Length);
      resultScalaBmp.UnlockBits(data);
    }


    private void panelCurve_MouseDown(object sender, MouseEventArgs e)
    {
      Point p = Convert(e.Location);
      mouseIsDown = true;
      UpdatePoint(p.X, p.Y);
    }


    private void panelCurve_MouseMove(object sender, MouseEventArgs e)
    {
      Point p = Convert(e.Location);
      lblInput.Text = "Eingabe: " + p.Y;
      lblOutput.Text = "Ausgabe: " + p.X;

      if (mouseIsDown)
        UpdatePoint(p.X, p.Y);
    }


    /// <summary>
    /// Konvertiert die Mausinformationen in phyiskalische Koordinaten.
    /// </summary>
    /// <param name="p">Die Mausposition.</param>
    /// <returns>Die physikalische Position.</returns>
    private static Point Convert(Point p)
    {
      // Subtracting 1 removes the border offset and 256 - Y flips the axis; mouse (1, 256) becomes
      // (0, 0) and mouse (256, 0) becomes (255, 255) after clamping. Clamping keeps drags outside
      // the panel valid as table indices.
      p.X = p.X - 1;
      p.Y = 256 - p.Y;

      if (p.X < 0)
        p.X = 0;
      if (p.X > 255)
        p.X = 255;
      if (p.Y < 0)
        p.Y = 0;
      if (p.Y > 255)
        p.Y = 255;

      return p;
    }


    private void panelCurve_MouseUp(object sender, MouseEventArgs e)
    {
      mouseIsDown = false;
      // Forgetting the last point stops the next stroke from being joined to this one by gap
      // filling.
      lastLocation = new Point(-1, -1);
    }


    private void panelCurve_MouseLeave(object sender, EventArgs e)
    {
      lblInput.Text = ""; 
      lblOutput.Text = "";
    }


    private void UpdatePoint(int x, int y)
    {
      // Wert setzen.
      values[x] = (byte)y;


      int lastX = lastLocation.X;
      int lastY = lastLocation.Y;

      // Fast mouse moves skip columns, so the skipped entries are linearly interpolated from the
      // previous point. Example: last (10, 100), now (14, 120): dx = 4, f = 5, so entries 11, 12,
      // 13 become 105, 110, 115. With |dx| ≤ 1 nothing is filled.
      if (lastX != -1 && lastY != -1)
      {
        // Das Zeichnen erfolgt nicht so dicht, dass die Zwischenwerte mit gesetzt werden müssen.
        // Diese müssen somit nachträglich gesetzt werden.
        int dx = x - lastX;
        float f = (float)(y - lastY) / (float) Math.Abs(dx);

        if (dx < -1)
        {
          for (int sign = 1; sign < -dx; sign++)
            values[lastX - sign] = (byte)(lastY + f * sign);
        }
        else if (dx > 1)
        {
          for (int sign = 1; sign < dx; sign++)
            values[lastX + sign] = (byte)(lastY + f * sign);
        }
      }


      lastLocation = new Point(x, y); // Letzte Position setzen.

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnReset_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
        values[c] = (byte)c;

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnThresh_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
        values[c] = c <= 127 ? (byte)0 : (byte)255;
      
      RefreshGUI();
      OnValuesChanged();
    }


    private void btnSolarize_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
      {
        // Rounds each input to the nearest multiple of 64: 95 gives 64, 96 gives 128, and 255
        // gives 256, which is clamped to 255.
        int v = ((c + 32) / 64) * 64;

        if (v < 0) 
          v = 0;
        if (v > 255) 
          v = 255;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnTooth_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
        values[c] = (byte)((c / 32) % 2 * 255);

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnNoise_Click(object sender, EventArgs e)
    {
      Random rnd = new Random();
      for (int c = 0; c < values.Length; c++)
      {
        // Random.Next excludes its upper bound, so each entry shifts by -8 to +7 before clamping.
        int v = values[c] + rnd.Next(-8, 8);

        if (v < 0) 
          v = 0;
        if (v > 255) 
          v = 255;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnBrightnesHigher_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
      {
        int v = values[c] + 8;

        if (v > 255)
          v = 255;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnBrightnesLower_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
      {
        int v = values[c] - 8;

        if (v < 0)
          v = 0;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnContrastHigher_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
      {
        // Scales the distance from 127 by 1.2 and truncates: 200 becomes 214, and 0 becomes -25.4,
        // which is clamped to 0.
        float v = (values[c] - 127) * 1.2f;
        v += 127;

        if (v < 0)
          v = 0;
        if (v > 255)
          v = 255;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnContrastLower_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
      {
        // Pulls values toward 127 by factor 0.8: 200 becomes 185 after truncation.
        float v = (values[c] - 127) * 0.8f;
        v += 127;

        if (v < 0)
          v = 0;
        if (v > 255)
          v = 255;

        values[c] = (byte)v;
      }

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnInvertH_Click(object sender, EventArgs e)
    {
      // A separate buffer is needed because an in-place reversal written this way would overwrite
      // entries before they are read.
      byte[] temp = new byte[256];

      for (int c = 0; c < values.Length; c++)
        temp[255 - c] = values[c];

      for (int c = 0; c < values.Length; c++)
        values[c] = temp[c];

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnInvertV_Click(object sender, EventArgs e)
    {
      for (int c = 0; c < values.Length; c++)
        values[c] = (byte)(255 - values[c]);

      RefreshGUI();
      OnValuesChanged();
    }


    private void btnSmooth_Click(object sender, EventArgs e)
    {
      // Results go to a buffer first so every output is computed from the unsmoothed curve rather
      // than from already smoothed neighbours.
      byte[] temp = new byte[256];

      for (int c = 0; c < values.Length; c++)
        temp[c] = (byte)calcSmoothValue(c);

      for (int c = 0; c < values.Length; c++)
        values[c] = temp[c];

      RefreshGUI();
      OnValuesChanged();
    }

    private double calcSmoothValue(int index)
    {
        // Offset -16 centres the 33 weights on index, covering index-16 to index+16.
        int offset = - gauss.Length / 2;

        double sum = 0;

        for (int i = 0; i < gauss.Length; i++)
          sum += saveValue(index + i + offset) * gauss[i];

        return sum;
    }

    private double saveValue(int index)
    {
       // Out-of-range indices repeat the edge value, so the ends of the curve are not pulled
       // toward zero; the byte cast in the caller truncates the weighted sum.
       if (index < 0)
         index = 0;

       if (index >= values.Length)
         index = values.Length - 1;

       return values[index];
    }
  }
}
