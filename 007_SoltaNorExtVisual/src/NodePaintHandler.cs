using System.Drawing;

namespace SoltaNor.Ext.Visual
{
	/// <summary>
	/// Is called whenever a node visualization has to be drawn
	/// </summary>
	/// <param name="g">The graphics</param>
	/// <param name="nVis">The nodevisulization</param>
	/// <param name="selected">selection state</param>
	public delegate void NodePaintHandler(Graphics g, NodeVisualization nVis, bool selected);
}
