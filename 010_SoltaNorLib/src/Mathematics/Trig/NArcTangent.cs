using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// Represents a node which returns the angle whose tangent is the specified number.
	[ResourceNodeInfo("Math_Trig")]
	public class NArcTangent : UnaryDoubleOperation
	{
		/// <summary>
		/// The result lies in (-π/2, π/2) and is defined for every non-NaN input.
		/// </summary>
		protected override double Operation(double value) {	return System.Math.Atan(value);	}
		/// <summary>
		/// Four letters need a width of 32.
		/// </summary>
		protected override float CustomAreaWidth { get { return 32f; } }	//'Wider than normal (32)
		protected override string CustomAreaSymbol { get { return "atan"; } }	// or 'tan₍-1₎'
	}
}
