using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which calculates the principal square root (√) of a number.
	[ResourceNodeInfo("Math_Ops")]
	public class NSquareRoot : UnaryDoubleOperation
	{   //'Generates
		/// <summary>
		/// A negative input gives NaN and is flagged Invalid; -0 gives -0.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Sqrt(value); }

		protected override string CustomAreaSymbol { get { return "√"; } }
	}
}
