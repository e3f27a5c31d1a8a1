using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the difference of two numbers.
	[ResourceNodeInfo("Math_Ops")]
	public class NSubtraction : BinaryDoubleOperation
	{	//'Generates
		/// <summary>
		/// Finite operands can still overflow to Infinity, which is flagged Invalid; Inf - Inf
		/// gives NaN.
		/// </summary>
		protected override double Operation(double a, double b)	{ return a - b; }	//'always valid

		protected override float CustomAreaFontSize { get { return 16f; } }
		protected override string CustomAreaSymbol { get { return "-"; } }
	}
}
