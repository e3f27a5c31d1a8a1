using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which returns the absolute value of a number.
	[ResourceNodeInfo("Math_Ops")]
	public class NAbsolute : UnaryDoubleOperation
	{
		/// <summary>
		/// For double input, Abs never throws and never produces NaN from a non-NaN value.
		/// </summary>
		protected override double Operation(double value) {	return System.Math.Abs(value); }
		/// <summary>
		/// Three letters need a width of 26 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
		protected override string CustomAreaSymbol { get {	return "abs"; } }	// or '|ⅹ|' (ⅹ ∈ R), '∥ⅹ∥' (ⅹ ∈ V), '‖ⅹ‖' (ⅹ ∈ V)
	}
}
