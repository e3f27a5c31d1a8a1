/*
 * Generic graph node with two inputs and one output that applies a subclass-defined Operation.
 * Subclasses supply the operand defaults, the validity check and the symbol drawn in the node. The
 * base class seeds the input ports with the defaults, runs the operation in Work, and lowers the
 * output state when the check fails.
 */
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using SoltaNor.Model;

namespace SoltaNor.Lib
  {
    public abstract class NBinaryOperation<TA, TB, TResult> : VisualNode
      {
      private readonly InPort iPa;
      private readonly InPort iPb;
      private readonly OutPort oPres;

      public NBinaryOperation() : base(true, false)
        {
        // Operand1Name and Operand2Name are virtual and are read here during base construction. An
        // override therefore runs before the subclass's own constructor body and must not depend
        // on its fields.
        iPa = new InPort(this, Operand1Name, typeof (TA));
        iPb = new InPort(this, Operand2Name, typeof (TB));
        oPres = new OutPort(this, "result", typeof (TResult));
        AttachExtension(new InPortPersistenceExt());
        }

      protected abstract TA Operand1DefaultValue { get; }
      protected abstract TB Operand2DefaultValue { get; }
      public override void OnInitPortDefaults()
        {
        base.OnInitPortDefaults();
        iPa.UpdateToken(new Token(Operand1DefaultValue, TokenState.Valid));
        iPb.UpdateToken(new Token(Operand2DefaultValue, TokenState.Valid));
        }

      protected override void InitVisualization(NodeVisualization nVis)
        {
        base.InitVisualization(nVis);
        nVis.ShowName = false;
        nVis.ClientHeight = 18;
        // Width comes from the overridable CustomAreaWidth, so a longer symbol can get a wider
        // node.
        nVis.ClientWidth = CustomAreaWidth;
        }

      protected abstract string CustomAreaSymbol { get; }


      public override void Work(TokenSet ts)
        {
        TokenState ss = ts.MinTokenState;
        Token a = ts[iPa];
        // The defaults are passed to GetValue as the fallback values.
        TA valA = a.GetValue<TA>(Operand1DefaultValue);
        TB valB = ts[iPb].GetValue<TB>(Operand2DefaultValue);
        if (ss != TokenState.NotSet)
          {
          TResult result = Operation(valA, valB);
          // A rejected result is still emitted, but its state is lowered to at most Invalid
          // through Token.Min.
          if(!IsResultValid(valA, valB, result))
            {
            ss = SoltaNor.Core.Token.Min(ss, TokenState.Invalid);
            }
          oPres.UpdateToken(new Token(result, ss, ts.StreamOfSet, ts.IndexOfSet));
          }
        else
          {
          // When the minimum state is NotSet, no operation runs and the output is marked not set
          // for the same stream and index.
          oPres.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
          }
        }
      protected virtual string Operand1Name{get{return "a";}}
      protected virtual string Operand2Name{get{return "b";}}
      
      protected virtual float CustomAreaWidth {get{return 18.0f;}}
      
      protected virtual float CustomAreaFontSize {get{return 10.0f;}}
      
      protected virtual StringAlignment CustomAreaAlignment{get{return StringAlignment.Center;}}
      
      protected virtual StringAlignment CustomAreaLineAlignment{get{return StringAlignment.Center;}}

      protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
        StringFormat sfmt = new StringFormat
                            {
                            Alignment = CustomAreaAlignment,
                            LineAlignment = CustomAreaLineAlignment,
                            FormatFlags = StringFormatFlags.NoWrap,
                            Trimming = StringTrimming.None
                            };
        g.FillRectangle(SystemBrushes.Window, area);
        Font fnt = new Font(SystemFonts.DefaultFont.FontFamily, CustomAreaFontSize);
        // The symbol is drawn on a window-coloured background, centred by default, without
        // wrapping or trimming.
        g.DrawString(CustomAreaSymbol, fnt, SystemBrushes.WindowText, area, sfmt);
        }
      protected abstract TResult Operation(TA a, TB b);
      protected abstract bool IsResultValid(TA a, TB b, TResult result);
      }
  }
