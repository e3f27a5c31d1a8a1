using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Logic
{
	/// Represents a node which calculates the logical exclusive-OR of two Boolean values.
	[ResourceNodeInfo("Math_Logic")]
	public class NXor : BinaryBooleanOperation
	{	//'Generates
		/// <summary>
		/// True when exactly one input is true; this gives the same result as a != b.
		/// </summary>
		protected override bool Operation(bool a, bool b) { return (a || b) && (!a || !b); }
		protected override string CustomAreaSymbol { get { return "xor"; } }	// or '⊕'

		/// <summary>
		/// Three letters need a width of 24 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 24f; } }	//'Wider than normal (24)
	}
}
