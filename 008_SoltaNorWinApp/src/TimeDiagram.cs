/*
 * Draws a scrolling bar chart of recent values, optionally with a second series overlaid, plus a
 * bar on the right showing the latest value. UpdateValue writes each sample into a fixed ring
 * buffer of 10000 entries and asks for a repaint once enough samples have arrived. OnPaint reads
 * back from the newest entry, averaging GroupSize samples per pixel column and scaling them
 * between Min and Max. Painting goes through an off-screen buffer, and the empty background
 * handler keeps the control from being cleared before each frame.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.WinApp
{
  public class TimeDiagram : UserControl
  {
    /// <summary>
    /// Ring buffer for the first series; data2, when present, has the same length and is indexed by
    /// the same position.
    /// </summary>
    private readonly float[] data = new float[10000];

    private float max = 100;
    private readonly BufferedGraphicsContext bgc = new BufferedGraphicsContext();
    private int groupSize = 1;
    private int beamWidth = 12;
    private Color gridColor = Color.FromArgb(192, 192, 192);
    private Color foreColor2 = Color.FromArgb(255, 128, 0);
    private float[] data2;
    private int pos;  // Position in Ringpuffer, in die als nächstes eine Zahl gelegt wird
    private float min;
    /// <summary>
    /// Counts samples since the last repaint request.
    /// </summary>
    private int groupPos;

    public TimeDiagram()
    {
      ForeColor = Color.FromArgb(0, 96, 255);
      BackColor = Color.FromArgb(255, 255, 255);
      InitializeComponent();
    }

    public void Reset()
    {
      // Clears the values but leaves pos where it is, so new samples continue from the same ring
      // position.
      for (int i = 0; i < data.Length; i++)
      {
        data[i] = 0;
        if (data2 != null)
        {
          data2[i] = 0;
        }
      }
      Invalidate();
    }

    public Color GridColor
    {
      get { return gridColor; }
      set
      {
        gridColor = value;
        Invalidate();
      }
    }

    public Color ForeColor2
    {
      get { return foreColor2; }
      set
      {
        foreColor2 = value;
        Invalidate();
      }
    }

    public int BeamWidth
    {
      get { return beamWidth; }
      set
      {
        beamWidth = value;
        Invalidate();
      }
    }

    public float Min
    {
      // Min and Max set the value range mapped onto the height; Max must exceed Min for a finite
      // scale, and changes show only at the next repaint since neither setter invalidates.
      get { return min; }
      set { min = value; }
    }

    public float Max
    {
      get { return max; }
      set { max = value; }
    }

    public int GroupSize
    {
      get { return groupSize; }
      set
      {
        groupSize = value;
        // Values below 1 are raised to 1, because the size divides the summed samples and sets the
        // step through the buffer when painting.
        if (groupSize < 1)
        {
          groupSize = 1;
        }
      }
    }

    #region NewImpl

    /// <summary>
    /// Sorgt dafür, das ein zweiter Wert mit angezeigt wird. Tut es nichts, bleibt
    /// der zweite Wert einfach auf 0 stehen.
    /// </summary>
    public void InitSecondValue()
    {
      // Same length as data so both series share pos; until this is called, the second value
      // passed to UpdateValue is dropped.
      data2 = new float[data.Length];
    }

    /// <summary>
    /// Aktualisiert die Anzeige um einen Wert
    /// </summary>
    /// <param name="value">Der Wert, der angezeigt werden soll</param>
    public void UpdateValue(float value)
    {
      // pos moves before writing, so after the call it points at the value just stored, which
      // OnPaint and the right bar treat as the newest.
      pos++;
      groupPos++;
      if (pos >= data.Length)
      {
        pos = 0;
      }
      data[pos] = value;
      // With GroupSize 1 the test 1 >= 0 holds on every call, so each value triggers a repaint;
      // the counter restarts after each request.
      if (groupPos >= groupSize - 1)
      {
        Invalidate();
        groupPos = 0;
      }
    }

    public void UpdateValue(float value, float value2)
    {
      pos++;
      groupPos++;
      if (pos >= data.Length)
      {
        pos = 0;
      }

      data[pos] = value;
      if (data2 != null)
      {
        data2[pos] = value2;
      }

      if (groupPos >= groupSize - 1)
      {
        Invalidate();
        groupPos = 0;
      }
    }

    #endregion

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      // muss fehlen, wegen Flackern
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      BufferedGraphics bg = bgc.Allocate(e.Graphics, ClientRectangle);
      Graphics g = bg.Graphics;
      Pen gridPen = new Pen(GridColor);
      Pen foreColor1Pen = new Pen(Color.FromArgb(208, ForeColor));
      Pen foreColor2Pen = new Pen(Color.FromArgb(160, ForeColor2));
      Brush foreBrushC1 = new SolidBrush(ForeColor);
      Brush foreBrushC2 = new SolidBrush(Color.FromArgb(160, ForeColor2));
      Rectangle r = ClientRectangle;
      int xStart = 1;
      int yStart = 1;
      // Width left for columns after the right bar and its margin, one pixel per column; a width
      // of 174 with BeamWidth 12 gives 157 columns.
      int cDisplay = r.Width - beamWidth - 5;
      int height = r.Height - 2;
      g.Clear(BackColor);

      // Grid zeichnen
      int deltaX = 16;
      // Vertical grid lines every 16 pixels, starting next to the right end of the chart and
      // moving left.
      for (int x = cDisplay - deltaX + 1; x > xStart; x -= deltaX)
      {
        g.DrawLine(gridPen, x, yStart, x, yStart + height);
      }

      float scale = height / (max - min);
      for (int i = 0; i < cDisplay; i++)
      {
        int x = xStart + cDisplay - i - 1;
        // Column i covers the GroupSize samples ending at pos - i*GroupSize, and adding
        // data.Length plus the double modulo keeps every index inside the buffer. Example: pos 3,
        // GroupSize 2 and column 2 read entries 9999 and 9998.
        int dataIndex = data.Length + pos - (i * groupSize);
        // Wert und ggf. zweiten Wert berechnen
        float dataValue = 0;
        for (int j = 0; j < groupSize; j++)
        {
          dataValue += data[((dataIndex - j) % data.Length + data.Length) % data.Length];
        }
        // Example: height 69, Min 0 and Max 100 give scale 0.69, so an average of 50 becomes y 34.
        // Results are clamped to 0..height, and a y of 0 draws nothing.
        int y = (int)((dataValue / groupSize - min) * scale);
        if (y < 0)
        {
          y = 0;
        }
        if (y > height)
        {
          y = height;
        }
        if (y > 0)
        {
          g.DrawLine(foreColor1Pen, x, yStart + height - 1, x, yStart + height - y);
        }

        if (data2 != null)
        {
          float data2Value = 0;
          for (int j = 0; j < groupSize; j++)
          {
            data2Value += data2[((dataIndex - j) % data2.Length + data2.Length) % data2.Length];
          }
          int y2 = (int)((data2Value / GroupSize - min) * scale);
          if (y2 < 0)
          {
            y2 = 0;
          }
          if (y2 > height)
          {
            y2 = height;
          }
          if (y2 > 0)
          {
            g.DrawLine(foreColor2Pen, x, yStart + height - 1, x, yStart + height - y2);
          }
        }
      }

      // Balken rechts
      int bar = (int)((data[pos] - min) * scale);
      // The right bar uses only the newest sample, not a group average, scaled the same way as the
      // columns.
      g.FillRectangle(foreBrushC1, cDisplay + 4, yStart + height - bar, BeamWidth, bar);
      if (data2 != null)
      {
        int bar2 = (int)((data2[pos] - min) * scale);
        g.FillRectangle(foreBrushC2, cDisplay + 4, yStart + height - bar2, BeamWidth, bar2);
      }
      g.DrawRectangle(gridPen, xStart - 1, yStart - 1, cDisplay + 1, height + 1);
      g.DrawRectangle(gridPen, cDisplay + 3, yStart - 1, BeamWidth + 1, height + 1);
      gridPen.Dispose();
      foreColor1Pen.Dispose();
      foreColor2Pen.Dispose();
      foreBrushC1.Dispose();
      foreBrushC2.Dispose();
      // Render copies the finished frame to the screen in one step; the buffer is then disposed,
      // and a new one is allocated on each paint.
      bg.Render();
      bg.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private IContainer components;

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // TimeDiagram
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "TimeDiagram";
      this.Size = new System.Drawing.Size(174, 71);
      this.ResumeLayout(false);

    }
  }
}
