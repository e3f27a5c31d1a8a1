/*
 * Writes one text line per incoming token into a text box shown in a view port. The view port and
 * text box are built the first time the framework asks for that extension, and until then Work
 * logs nothing. The Reset command, which is also the default command, empties the text box.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Lib.Properties;

namespace SoltaNor.Lib.Basic
{
  [ResourceNodeInfo("Basis")]
  public class NLog: VisualNode
  {
    private const string CMD_RESET = "Reset";

    private ViewPortExtension viewPortExtension;
    private TextBox textBox;

    // Input
    private readonly InPort iP;

    public NLog()
      : base(true, false)
    {
      iP = new InPort(this, "in");
      iP.HasQueue = true;

      AddCommand(Resources.NLog_Cmd_Reset, CMD_RESET);
    }

    protected override void BeforeUseExtension(Type type)
    {
      if(type == typeof(ViewPortExtension))
      {
        InitViewPort();
      }
    }

    protected override void InitVisualization(NodeVisualization nVis)
    {
      CustomAreaPicture = Resources.NLog_pic;
    }

    /// <summary>
    /// Stellt die Extension bereit, wenn sie auch verwendet wird.
    /// </summary>
    private void InitViewPort()
    {
      // Guards against building a second view port if the extension is requested again.
      if(viewPortExtension != null)
        return;

      viewPortExtension = new ViewPortExtension(
                    "protocoll",
                    "Protokoll");
      viewPortExtension.Icon = Resources.LogViewPort;

      textBox = new TextBox();
      textBox.Dock = DockStyle.Fill;
      textBox.Multiline = true;
      textBox.ScrollBars = ScrollBars.Both;
      textBox.WordWrap = false;

      viewPortExtension.ViewPortControl = textBox;

      AttachExtension(viewPortExtension);
    }

    public override void Work(TokenSet ts)
    {
      if(viewPortExtension != null)
      {
        Token tok = ts[iP];

        var sb = new StringBuilder();
        sb.Append(DateTime.Now.ToString("yyyy.MM.dd, HH:mm:ss"));
        sb.Append(", ");
        switch(tok.State)
        {
          case TokenState.NotSet:
            sb.Append("N, ");
            break;
          case TokenState.Invalid:
            sb.Append("I, ");
            break;
          case TokenState.Valid:
            sb.Append("V, ");
            break;
        }
        sb.Append(tok.Stream != null ? tok.Stream.Name : "-");
        sb.Append(", ");
        sb.Append(tok.Index.ToString("00000"));
        sb.Append(", ");
        sb.Append(tok.Value == null ? "null"
                                    : "\"" + tok.Value + "\"");
        sb.Append(Environment.NewLine);

        // The line is built beforehand and handed to SaveInvoke as its argument; the lambda
        // appends it and moves the caret to the end so the newest entry stays visible.
        textBox.SaveInvoke(
                   text =>
                   {
                     textBox.Text += text;
                     textBox.SelectionStart = textBox.Text.Length;
                     textBox.ScrollToCaret();
                     Application.DoEvents();
                   }, sb.ToString());
      }
    }

    public override void OnDefaultCommand()
    {
      OnCommand(CMD_RESET);
    }

    public override void OnCommand(string command)
    {
      // Without a built text box there is nothing to clear, so Reset is then ignored.
      if(command == CMD_RESET && textBox != null)
      {
        textBox.SaveInvoke(() =>
                             {
                               textBox.Text = string.Empty;
                               Application.DoEvents();
                             });
      }
    }
  }
}
