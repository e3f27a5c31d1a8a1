using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// <summary>	Represents a node which calculates the power of to a number.   </summary>
	[ResourceNodeInfo("Math_Ops")]
	public class NPower : BinaryDoubleOperation
	{
		/// <summary>
		/// Pow handles the edge cases itself; for example Pow(-8, 1.0/3) gives NaN and is flagged
		/// Invalid, and Pow(0, -1) gives Infinity and is flagged Invalid.
		/// </summary>
		protected override double Operation(double a, double b) { return System.Math.Pow(a, b); }

		protected override string Operand1Name { get { return "base"; } }
		protected override string Operand2Name { get { return "exponent"; } }
		/// <summary>
		/// The exponent defaults to 2, so an unconnected exponent squares the base.
		/// </summary>
		protected override double Operand2DefaultValue { get { return 2; } }

		protected override string CustomAreaSymbol { get { return "aᵇ"; } }	// or 'aⁿ' '⋅⋅⋅'
	}
}
