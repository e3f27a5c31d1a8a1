using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the base 10 logarithm of a number.
	[ResourceNodeInfo("Math_Ops")]
	public class NLogarithm10 : UnaryDoubleOperation
	{
		/// <summary>
		/// Log10 of 0 gives -Infinity, which is kept as valid, while a negative input gives NaN and
		/// is flagged Invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Log10(value); }
		/// <summary>
		/// A default of 1 gives Log10(1) = 0 and avoids -Infinity on an unconnected input.
		/// </summary>
		protected override double OperandDefaultValue { get { return 1; } }
		protected override string CustomAreaSymbol { get { return "ld"; } }	// or 'log⎽₁₀'	
	}
}
