using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which returns the largest integer less than or equal to the specified number.
	[ResourceNodeInfo("Math_Ops")]
	public class NFloor : UnaryDoubleOperation
	{
		/// <summary>
		/// Values go toward negative infinity, so -1.5 gives -2.
		/// </summary>
		protected override double Operation(double value) {	return System.Math.Floor(value); }
		/// <summary>
		/// The symbol needs a width of 32 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 32f; } }	//'Wider than normal (32)
		protected override string CustomAreaSymbol { get {	return "floor"; } }
	}
}
