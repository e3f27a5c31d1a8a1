using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which returns the smallest integral value that is greater than or equal to the specified number.
	[ResourceNodeInfo("Math_Ops")]
	public class NCeiling : UnaryDoubleOperation
	{
		/// <summary>
		/// Values go toward positive infinity, so -1.5 gives -1.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Ceiling(value); }
		/// <summary>
		/// Four letters need a width of 32 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 32f; } }	//'Wider than normal (32)
		protected override string CustomAreaSymbol { get {	return "ceil"; } }	// or '⌈⌉'
	}
}
