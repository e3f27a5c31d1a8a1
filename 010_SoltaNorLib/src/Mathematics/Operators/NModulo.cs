using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the floating-point remainder from two numbers.
	[ResourceNodeInfo("Math_Ops")]
	public class NModulo : BinaryDoubleOperation
	{	//'Generates
		/// <summary>
		/// The remainder keeps the sign of a, so -7 % 3 gives -1. When b is 0 the result is NaN and
		/// is flagged Invalid.
		/// </summary>
		protected override double Operation(double a, double b) { return a % b; }

		/// <summary>
		/// The default divisor is 1 so that an unconnected b does not give NaN; for example 5.5 % 1
		/// gives 0.5.
		/// </summary>
		protected override double Operand2DefaultValue { get { return 1; } }

		protected override string CustomAreaSymbol { get { return "%"; } }	// or 'mod
	}
}
