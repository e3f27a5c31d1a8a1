/*
 * Four orientation values for ports: top, bottom, left and right.
 */
namespace SoltaNor.Ext.Visual
{
	public enum PortOrientation
	{ 
		TOP,
		BOTTOM,
		LEFT,
		RIGHT
	}
}
