using System.Drawing;
using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the product of two numbers.
	[ResourceNodeInfo("Math_Ops")]
	public class NMultiplication : BinaryDoubleOperation
	{	//'Generates
		/// <summary>
		/// A product of finite values can overflow to Infinity, and it is then flagged Invalid.
		/// </summary>
		protected override double Operation(double a, double b)	{ return a * b; }

		protected override double Operand1DefaultValue { get { return 1; } }
		protected override double Operand2DefaultValue { get { return 1; } }

		protected override float CustomAreaFontSize { get { return 18f; } }
		/// <summary>
		/// Near alignment at size 18 compensates for the asterisk glyph sitting high, which puts it
		/// visually near the centre.
		/// </summary>
		protected override StringAlignment CustomAreaLineAlignment { get { return StringAlignment.Near; } }	//'Symbol somehow in the middle...
		protected override string CustomAreaSymbol { get { return "*"; } }	// or '·' '×' or '⋅'
	}
}
