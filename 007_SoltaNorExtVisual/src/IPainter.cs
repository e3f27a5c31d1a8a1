/*
 * Declares a painter that draws a GraphVisualization with a replaceable ITheme, either whole or as
 * single nodes and connections. Animation is declared as prepare, step start and end, then finish.
 * OnPaint matches the Windows Forms Paint handler signature.
 */
using System.Windows.Forms;
using System.Drawing;

namespace SoltaNor.Ext.Visual
{
	public interface IPainter
	{
		void Paint(bool imidiate);

		void PaintNode(NodeVisualization nVis);

		void PaintNodeCustomArea(NodeVisualization nVis);

		void PaintConnection(SoltaNor.Core.IPort p, float x, float y);

		void PaintConnection(SoltaNor.Core.IPort p1, SoltaNor.Core.IPort p2);

		void PrepareAnimation();

		void StartAnimationStep();

		void EndAnimationStep();

		void EndAnimation();

		void OnPaint(object sender, PaintEventArgs e);

		GraphVisualization GraphVisualization { get; set; }

		ITheme Theme { get; set; }

		Font DefaultFont { get; }

		Color ForegroundColor { get; }

		Color BackgroundColor { get; }
	}
}
