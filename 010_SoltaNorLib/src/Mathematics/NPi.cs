using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics
{
	/// <summary>
	/// Constant source node: it has no input ports and a single double output holding Math.PI.
	/// </summary>
	[ResourceNodeInfo("Math")]
	public class NPi : VisualNode
	{	//'Generates
		private readonly OutPort oP;
		
		/// <summary>Initializes a new instance of the SoltaNor.Lib.Mathematics.NPi class.</summary>
		public NPi() : base(true, false)
		{
			oP = new OutPort(this, "pi", typeof(double));
		}

		/// <summary>
		/// Base InitVisualization is not called here, unlike the operation nodes, so only these
		/// three settings are applied.
		/// </summary>
		protected override void InitVisualization(NodeVisualization nVis)
		{
			nVis.ShowName = false;
			nVis.ClientHeight = 18f;
			nVis.ClientWidth = 18f;
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{	//'Draw symbol 'pi' if custom area is available.
			StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming.None };

            // The area is filled with the window colour first so the glyph draws over a uniform
            // background rather than whatever was there before.
            g.FillRectangle(SystemBrushes.Window, area);	//'Clear background
            // A fixed serif face at size 15 is used instead of the theme font, so the π glyph does
            // not follow theme changes.
            using (Font f = new Font("Times New Roman", 15))
            {
                g.DrawString("π", f, SystemBrushes.WindowText, area, sf);
            }
		}

		/// <summary>
		/// The constant is pushed once as a Valid token, because Work never produces a value.
		/// </summary>
		public override void OnInitPortDefaults()
		{
			oP.UpdateToken(new Token(System.Math.PI, TokenState.Valid));
		}

		/// <summary>
		/// Left empty because no inputs exist; the output keeps the token set in
		/// OnInitPortDefaults.
		/// </summary>
		public override void Work(TokenSet ts)
		{	//'Do nothing, input always be in accessible.
		}
	}
}
