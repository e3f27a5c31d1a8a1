/*
 * Defines drawing routines, each taking a Graphics and one visual element, some with selected or
 * disabled flags. One DrawConnection overload joins two ports, the other a port and a point.
 */
using System.Drawing;

namespace SoltaNor.Ext.Visual
{
	public interface ITheme
	{
		void DrawBackground(Graphics g);

		void DrawNode(Graphics g, NodeVisualization nodeVis, bool selected);

		void DrawNodeCustomArea(Graphics g, NodeVisualization nodeVis);

		void DrawPort(Graphics g, PortVisualization portVis, bool disabled);

		void DrawConnection(Graphics g, PortVisualization iPVis, PortVisualization oPVis, bool selected);

		void DrawConnection(Graphics g, PortVisualization pVis, float x, float y);

		void DrawPin(Graphics g, Pin pin, bool selected);

		Color NodeBackground { get; }

		Color NodeForeground { get; }

		Font DefaultFont { get; }
	}
}
