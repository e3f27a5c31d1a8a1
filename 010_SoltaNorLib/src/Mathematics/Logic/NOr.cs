using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Logic
{
	/// Represents a node which calculates the logical OR of two Boolean values.
	[ResourceNodeInfo("Math_Logic")]
	public class NOr : BinaryBooleanOperation
	{	//'Generates
		/// <summary>
		/// With both inputs at their default of false, the output is false.
		/// </summary>
		protected override bool Operation(bool a, bool b) { return (a) || (b); }
		/// <summary>
		/// Two letters fit the default width of 18, so no override is needed.
		/// </summary>
		protected override string CustomAreaSymbol { get { return "or"; } }	// or '∨'
	}
}
