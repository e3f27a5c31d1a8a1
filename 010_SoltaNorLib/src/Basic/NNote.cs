/*
 * A free-text note placed on the graph; it takes no part in token flow, since Work does nothing.
 * Its text and client size live in three fields that are persisted, painted, and edited through a
 * NoteEditorControl placed in the control panel. Editor events copy text or size back into the
 * fields and repaint, while OnRestore pushes stored values into the editor and the visualization.
 */
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [StaticNodeInfo(typeof(NNote), nameof(GetNodeInfo))]
  public class NNote: VisualNode, IAttachmentNode
  {
    private const int DEF_WIDTH = 150;
    private const int DEF_HEIGHT = 75;

    /// <summary>
    /// Supplies caption, group and description from resources; the attribute on the class points
    /// here by name.
    /// </summary>
    public static NodeInfoAttribute GetNodeInfo()
    {
      return new NodeInfoAttribute(Resources.NNote_Caption,
                                   Resources.Group_Basis,
                                   Resources.NNote_Description);
    }

    private string text = "";
    private int w = DEF_WIDTH;
    private int h = DEF_HEIGHT;

    private NoteEditorControl nec;

    public NNote()
      : base(true, true)
    {
    }

    public object Attachment
    {
      get
      {
        return text;
      }
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      nVis.ClientWidth = w;
      nVis.ClientHeight = h;
      nVis.ShowName = false;
      // The node is drawn by the static PaintNode, and this handler always passes false for
      // secondary selection.
      nVis.PaintHandler = (g, v, selected) => PaintNode(g, v, selected, false);
    }

    protected override void PaintCustomArea(Graphics g, RectangleF area,
                                            IPaintProperties pp)
    {
      g.FillRectangle(pp.GetBrush(ThemeColor.NoteFill), area);
      // Text is centred both ways and cut with an ellipsis when it does not fit the area.
      g.DrawString(text, pp.GetFont(ThemeFont.Text),
                   pp.GetBrush(ThemeColor.Text), area,
                   new StringFormat
                   {
                     Alignment = StringAlignment.Center,
                     LineAlignment = StringAlignment.Center,
                     Trimming = StringTrimming.EllipsisCharacter
                   });
    }

    private static void PaintNode(Graphics g, NodeVisualization nVis,
                                  bool selected, bool secondarySelected)
    {
      var pp = nVis.GraphVisualization.PaintProperties;
      var r = nVis.Rectangle;

      // Hintegrund
      g.FillRectangle(pp.GetBrush(ThemeColor.NoteFill), r);

      // Rahmen
      using (var pen = new Pen(pp.GetColor(ThemeColor.Line),
                               pp.GetDimension(ThemeDimension.Line)))
      {
        g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
      }

      if (secondarySelected || selected)
      {
        using (var pen2 = new Pen(pp.GetColor(
                        (selected ? ThemeColor.LineSelect
                                  : ThemeColor.LineMultiSelect)),
                        pp.GetDimension(ThemeDimension.LineSelect)))
        {
          // The selection frame sits 3 pixels inside the border and is 5 pixels smaller, e.g. a
          // 150x75 rectangle at (0,0) gets a frame from (3,3) sized 145x70.
          g.DrawRectangle(pen2, r.X + 3, r.Y + 3, r.Width - 5, r.Height - 5);
        }
      }

    }

    protected override void InitControlPanel(
                    NodeControlPanelExtension ctrlPanelExt)
    {
      nec = new NoteEditorControl();
      nec.Dock = DockStyle.Fill;
      nec.NoteTextChanged += (sender, e) => UpdateText();
      nec.NoteSizeChanged += (sender, e) => UpdateSize();
      // The editor setters block its own change events, so seeding it here does not call
      // UpdateText or UpdateSize back.
      nec.NoteText = text;
      nec.NoteSize = new Size(w, h);
      ctrlPanelExt.Control = nec;
    }

    private void UpdateText()
    {
      if (nec != null)
      {
        text = nec.NoteText;
      }
      SaveRepaintCustomArea();
    }

    private void UpdateSize()
    {
      // Grösse übernehmen
      if (nec != null)
      {
        var sz = nec.NoteSize;
        w = sz.Width;
        h = sz.Height;
      }

      // in Visualization übernehmen
      if (NodeVisualization != null)
      {
        NodeVisualization.ClientWidth = w;
        NodeVisualization.ClientHeight = h;
        NodeVisualization.RepaintNode();
      }
    }

    public override void Work(TokenSet ts)
    {
      // Kommentar macht nichts
    }
     
    public override void OnStore(Persistence.IPropertyWriter pw)
    {
      base.OnStore(pw);
      pw.WriteProperty("text", text);
      pw.WriteProperty("width", w);
      pw.WriteProperty("height", h);
    }

    public override void OnRestore(Persistence.IPropertyReader pr)
    {
      base.OnRestore(pr);
      // The current field values serve as defaults when a property is missing.
      text = pr.ReadPropertyAsString("text", text);
      w = pr.ReadPropertyAsInt32("width", w);
      h = pr.ReadPropertyAsInt32("height", h);
      if (nec != null)
      {
        nec.NoteText = text;
        nec.NoteSize = new Size(w, h);
      }
      // Called after the editor is seeded, so when the editor exists the size is read back from it
      // before the visualization is resized.
      UpdateSize();
    }   
  }
}
