/*
 * Delegate type receiving an INode and an untyped dropInfo object.
 */
using SoltaNor.Core;

namespace SoltaNor.Ext.Visual
{
	public delegate void NodeCreationCallback(INode node, object dropInfo);
}
