/*
 * Computes the smaller of two inputs as a graph node. Work takes the lowest token state in the
 * set, reads a as IComparable, and compares it with b after reading b as the runtime type of a.
 * The output token carries the chosen value with that lowest state and the set's stream and index.
 * The output is NotSet instead when that state is NotSet or either value is null. Both inputs and
 * the output use one type group, and the constructor attaches the in-port persistence extension.
 */
using System;
using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which compares two Boolean, Byte, Short, Int, Long, Float, Double, Decimal, String or IComparable objects and returns the smaller of the two.
    [ResourceNodeInfo("Math_Ops")]
	public class NMinimum : VisualNode
	{	//'Generates
		private readonly InPort iPa;
		private readonly InPort iPb;
		private readonly OutPort oPres;
		
		/// <summary>Initializes a new instance of the SoltaNor.Lib.Mathematics.Operators.NMinimum class.</summary>
		public NMinimum() : base(true, false)
		{
			// One group instance is passed to both inputs and the output, so all three are given
			// the same listed types.
			InPortDataTypeGroup iDtg = new InPortDataTypeGroup(typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal), typeof(string), typeof(IComparable));
			iPa = new InPort(this, "a", iDtg);
			iPb = new InPort(this, "b", iDtg);
			oPres = new OutPort(this, "result", iDtg);
			
			AttachExtension(new InPortPersistenceExt());
		}
		
		protected override void InitVisualization(NodeVisualization nVis)
		{
			base.InitVisualization(nVis);
			nVis.ShowName = false;
			nVis.ClientHeight = 18f;
			nVis.ClientWidth = 24f;
		}

		public override void Work(TokenSet ts)
		{	//'Active only when both input got accessible token
			TokenState s = ts.MinTokenState;
			IComparable a = ts[iPa].GetValue<IComparable>(null);
			Token t = ts[iPb];
			
			if(s != TokenState.NotSet && a != null && t.Value != null)
			{ //	'Same as 'NMaximum'.
                int r;
                // Branch on a's runtime type so CompareTo receives b read as that same type. For
                // example, int a = 3 and b read as int 5 give r < 0.
                if(a is bool)
                    r = a.CompareTo(t.GetValue<bool>(false));
                else if (a is byte)
                    r = a.CompareTo(t.GetValue<byte>(0));
                else if (a is short)
                    r = a.CompareTo(t.GetValue<short>(0));
                else if (a is int)
                    r = a.CompareTo(t.GetValue<int>(0));
                else if (a is long)
                    r = a.CompareTo(t.GetValue<long>(0L));
                else if (a is float)
                    r = a.CompareTo(t.GetValue<float>(0f));
                else if (a is double)
                    r = a.CompareTo(t.GetValue<double>(0d));
                else if (a is decimal)
                    r = a.CompareTo(t.GetValue<decimal>(0m));
                else if (a is string)
                    r = a.CompareTo(t.GetValue<string>(""));
                else
                    r = a.CompareTo(t.Value);
                
				// r > 0 means a is larger, so b is emitted; a tie (r = 0) keeps a.
				if(r > 0)
					oPres.UpdateToken(new Token(t.Value, s, ts.StreamOfSet, ts.IndexOfSet));
				else
					oPres.UpdateToken(new Token(a, s, ts.StreamOfSet, ts.IndexOfSet));
			}
			else
				oPres.UpdateTokenNotSet(ts.StreamOfSet, ts.IndexOfSet);
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{	//'Draw node symbol only if custom area is available.
			StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
			
			// The font uses the theme's common family at a fixed 9 points and is disposed after
			// drawing.
			using (Font f = new Font(pp.GetFont(ThemeFont.Common).FontFamily, 9.0f))
			{
				g.DrawString("min", f, pp.GetBrush(ThemeColor.Text), area, sf);
			}
		}
	}
}
