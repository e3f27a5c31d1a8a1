using System.Drawing;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics
{
	/// <summary>
	/// Constant source node: it has no input ports and a single double output holding Math.E.
	/// </summary>
	[ResourceNodeInfo("Math")]
	public class NEuler : VisualNode
	{	//'Generates
		private readonly OutPort oP;
		
		/// <summary>Initializes a new instance of the SoltaNor.Lib.Mathematics.NEuler class.</summary>
		public NEuler() : base(true, false)
		{			
			oP = new OutPort(this, "e", typeof(double));
		}

		/// <summary>
		/// Base InitVisualization is not called here, so only these three settings are applied.
		/// </summary>
		protected override void InitVisualization(NodeVisualization nVis)
		{
			nVis.ShowName = false;
			nVis.ClientHeight = 18.0f;
			nVis.ClientWidth = 18.0f;
		}

		protected override void PaintCustomArea(Graphics g, RectangleF area, IPaintProperties pp)
		{   //'Draw symbol 'e' if custom area is available.			
			StringFormat sf = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap,  Trimming = StringTrimming.None };
			
			// The area is filled with the window colour before drawing, so the glyph sits on a
			// uniform background.
			g.FillRectangle(SystemBrushes.Window, area);	//'Clear background
			// Italic serif at size 15 is fixed and independent of the theme font.
			using (Font fn = new System.Drawing.Font("Times New Roman", 15, FontStyle.Italic))
			{
				g.DrawString("e", fn, SystemBrushes.WindowText, area, sf);
			}
		}

		/// <summary>
		/// The constant is emitted once as a Valid token; Work never refreshes it.
		/// </summary>
		public override void OnInitPortDefaults()
		{
			oP.UpdateToken(new Token(System.Math.E, TokenState.Valid));
		}

		/// <summary>
		/// Left empty because the node has no inputs to react to.
		/// </summary>
		public override void Work(TokenSet ts)
		{	//'Do nothing, input always be in accessible.
		}
	}
}
