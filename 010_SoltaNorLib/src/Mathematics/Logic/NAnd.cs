using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Logic
{
	/// Represents a node which calculates the logical AND of two Boolean values.
	[ResourceNodeInfo("Math_Logic")]
	public class NAnd : BinaryBooleanOperation
	{	//'Generates
		/// <summary>
		/// Short-circuit evaluation is harmless here because both operands are plain values already
		/// read from the token set.
		/// </summary>
		protected override bool Operation(bool a, bool b) { return (a) && (b); }
		protected override string CustomAreaSymbol { get { return "and"; } }	// or '∧'

		/// <summary>
		/// Three letters need a width of 26 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
	}
}
