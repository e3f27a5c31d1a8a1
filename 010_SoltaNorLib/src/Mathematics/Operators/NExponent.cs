using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the Exponent of a number.
	[ResourceNodeInfo("Math_Ops")]
	public class NExponent : UnaryDoubleOperation
	{	//'Generates
		/// <summary>
		/// Large inputs overflow to +Infinity (Exp(710) does), and that result is not flagged,
		/// because only NaN is treated as invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Exp(value); }
		protected override string CustomAreaSymbol { get { return "exp"; } }

		/// <summary>
		/// Three letters need a width of 26 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
	}
}
