/*
 * Base class for nodes that compute one result from two typed inputs. Subclasses supply Operation,
 * IsResultValid, the default operand values and the drawn symbol. This class creates the ports,
 * seeds the inputs with the defaults and combines the two tokens in Work. The result's state is
 * the lowest state of the input set, lowered to Invalid when IsResultValid rejects it, and it
 * carries the set's stream and index. The node is drawn as a small box showing only the symbol.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Visual;
using System.Drawing;
using System.Windows.Forms;
using SoltaNor.Persistence;

namespace SoltaNor.Lib
{
    public abstract class BinaryOperation<TA, TB, TResult> : VisualNode
    {
        private readonly InPort iPa;
        private readonly InPort iPb;
        private readonly OutPort oPres;

        /// <summary>
        /// Used both as the initial input token and as the fallback when a token has no value.
        /// </summary>
        protected abstract TA Operand1DefaultValue { get; }
        protected abstract TB Operand2DefaultValue { get; }

        protected abstract string CustomAreaSymbol { get; }

        protected abstract TResult Operation(TA a, TB b);

        /// <summary>
        /// Returning false does not suppress the result; it is still sent, with its state capped at
        /// Invalid.
        /// </summary>
        protected abstract bool IsResultValid(TA a, TB b, TResult result);

        public BinaryOperation()
            : base(true, false)
        {
            // Operand1Name and Operand2Name are virtual and read inside this base constructor, so
            // an override runs before the subclass's own constructor body and must not rely on its
            // fields.
            iPa = new InPort(this, Operand1Name, typeof(TA));
            iPb = new InPort(this, Operand2Name, typeof(TB));
            oPres = new OutPort(this, "result", typeof(TResult));

            AttachExtension(new InPortPersistenceExt());
        }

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
            nVis.ClientWidth = CustomAreaWidth;
        }

        public override void Work(TokenSet ts)
        {
            // If the set's lowest state is NotSet, no result is computed.
            TokenState minT = ts.MinTokenState;

            Token aT = ts[iPa];
            // Values are read before the state check, with the defaults used for missing values.
            TA a = aT.GetValue(Operand1DefaultValue);
            TB b = ts[iPb].GetValue(Operand2DefaultValue);

            if (minT != TokenState.NotSet)
            {
                TResult result = Operation(a, b);
                if (!IsResultValid(a, b, result))
                {
                    // An invalid result is still sent, but its state is capped at
                    // Invalid.
                    minT = Token.Min(minT, TokenState.Invalid);
                }
                // The set's stream and index are copied so the result stays aligned with the
                // inputs that produced it.
                oPres.UpdateToken(new Token(result, minT, ts.StreamOfSet, ts.IndexOfSet));
            }
            else
            {
                // The NotSet result keeps the same stream and index.
                oPres.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
            }
        }

        protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
        {
            StringFormat strF = new StringFormat();
            {
                strF.Alignment = CustomAreaAlignment;
                strF.LineAlignment = CustomAreaLineAlignment;
                strF.FormatFlags = StringFormatFlags.NoWrap;
                strF.Trimming = StringTrimming.None;
            }
            // A temporary font in the theme's minor label family at CustomAreaFontSize is disposed
            // after drawing.
            using (Font F = new Font(pp.GetFont(ThemeFont.MinorLabel).FontFamily, CustomAreaFontSize))
            {
                g.DrawString(CustomAreaSymbol, F, pp.GetBrush(ThemeColor.NodeClientText), area, strF);
            }
        }

        protected virtual string Operand1Name
        {
            get
            {
                return "a";
            }
        }

        protected virtual string Operand2Name
        {
            get
            {
                return "b";
            }
        }

        /// <summary>
        /// The default of 18 equals the fixed client height, giving a square box; NBinaryAnd widens
        /// it for its longer symbol.
        /// </summary>
        protected virtual float CustomAreaWidth
        {
            get
            {
                return 18;
            }
        }

        protected virtual float CustomAreaFontSize
        {
            get
            {
                return 10;
            }
        }

        protected virtual StringAlignment CustomAreaAlignment
        {
            get
            {
                return StringAlignment.Center;
            }
        }

        protected virtual StringAlignment CustomAreaLineAlignment
        {
            get
            {
                return StringAlignment.Center;
            }
        }
    }
}
