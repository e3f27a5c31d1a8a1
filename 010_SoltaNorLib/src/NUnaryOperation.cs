using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib
{
	/// <summary>	Represents a simple unary operation which has 1 input port [value] and 1 output port [result]   </summary>
	public abstract class NUnaryOperation<TValue, TResult> : VisualNode
	{
		private readonly InPort iPvalue;
		private readonly OutPort oPres;

		protected abstract TValue OperandDefaultValue { get; }
		protected abstract string CustomAreaSymbol { get; }
		protected abstract TResult Operation(TValue value);
		protected abstract bool IsValidResult(TValue value, TResult result);

		public NUnaryOperation() : base(true, false)
		{
			// The input accepts only the exact type TValue, because the list passed has one entry.
			iPvalue = new InPort(this, "value", new[] { typeof(TValue) });
			oPres = new OutPort(this, "result", typeof(TResult));

			// The extension is attached so that the input port's value, including the default set
			// below, can be stored with the node.
			AttachExtension(new InPortPersistenceExt());
		}

		public override void OnInitPortDefaults()
		{
			base.OnInitPortDefaults();
			// Seeds the unconnected input with a Valid token, so the node produces a result
			// before anything is wired in.
			iPvalue.UpdateToken(new Token(OperandDefaultValue, TokenState.Valid));
		}

		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);
			nVis.ShowName = false;
			nVis.ClientHeight = 18f;
			nVis.ClientWidth = CustomAreaWidth;
		}

		public override void Work(TokenSet ts)
		{	//'Active only when the input got an accessible token
			// The lowest state of the input tokens becomes the output state, so a downstream node
			// never sees a state better than its input.
			TokenState s = ts.MinTokenState;
			TValue value = ts[iPvalue].GetValue<TValue>(OperandDefaultValue);

			if (s != TokenState.NotSet)
			{
				TResult result = Operation(value);
				if (!IsValidResult(value, result))
					s = Token.Min(s, TokenState.Invalid);	//'Mark result as not valid

				// Stream and index are copied from the input set so the output token lines up with
				// the input it came from.
				oPres.UpdateToken(new Token(result, s, ts.StreamOfSet, ts.IndexOfSet));
			}
			else
				oPres.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{	//'Draw node symbol only if custom area is available.
			StringFormat sf = new StringFormat() { Alignment = CustomAreaAlignment, LineAlignment = CustomAreaLineAlignment, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming.None };

			// The font is disposed after drawing because a GDI+ font is created on every paint.
			using (Font f = new Font(pp.GetFont(ThemeFont.Common).FontFamily, CustomAreaFontSize))
			{
				g.DrawString(CustomAreaSymbol, f, pp.GetBrush(ThemeColor.Text), area, sf);
			}
		}

		protected virtual float CustomAreaWidth { get { return 18f; } }
		protected virtual float CustomAreaFontSize { get { return 10f; } }
		protected virtual StringAlignment CustomAreaAlignment { get { return StringAlignment.Center; } }
		protected virtual StringAlignment CustomAreaLineAlignment { get { return StringAlignment.Center; } }
	}
}
