using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the sum of two numbers.
	[ResourceNodeInfo("Math_Ops")]
	public class NAddition : BinaryDoubleOperation
	{	//'Generates
		/// <summary>
		/// Finite operands can overflow to Infinity, which is flagged Invalid; Inf + -Inf gives
		/// NaN.
		/// </summary>
		protected override double Operation(double a, double b) { return a + b; }	//'always valid

        protected override float CustomAreaFontSize { get { return 16f; } }
		protected override string CustomAreaSymbol { get { return "+"; } }
	}
}
