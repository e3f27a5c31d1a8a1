using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the quotient of two numbers.
	[ResourceNodeInfo("Math_Ops")]
	public class NDivision : BinaryDoubleOperation
	{
		/// <summary>
		/// When b is 0 the result is ±Infinity, or NaN for 0/0, and both are flagged Invalid unless
		/// a was already infinite.
		/// </summary>
		protected override double Operation(double a, double b) { return a / b; }

		/// <summary>
		/// Both defaults are 1, so an unconnected node outputs 1 instead of NaN.
		/// </summary>
		protected override double Operand1DefaultValue { get { return 1; } }
		protected override double Operand2DefaultValue { get { return 1; } }

		protected override string CustomAreaSymbol { get { return "∕"; } }	// or 'sol'
		/// <summary>
		/// The larger font makes the thin division-slash glyph readable.
		/// </summary>
		protected override float CustomAreaFontSize { get { return 14; } }
	}
}
