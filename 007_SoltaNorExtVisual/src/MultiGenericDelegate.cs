/*
 * Delegate type taking any number of values of one type T.
 */
namespace SoltaNor.Ext.Visual
{
	public delegate void MultiGenericDelegate<T>(params T[] values);
}
