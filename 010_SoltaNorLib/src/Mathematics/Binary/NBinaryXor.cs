using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Binary
{
	/// Represent a node which calculates the bitwise exclusive or of two integers.
	[ResourceNodeInfo("Math_Binary")]
	public class NBinaryXor : BinaryInt64Operation
	{	//'Generates
		/// <summary>
		/// XOR of two longs cannot overflow, so the base class's validity rule applies unchanged;
		/// for example 6 ^ 3 gives 5.
		/// </summary>
		protected override long Operation(long a, long b) {	return a ^ b; }
		protected override string CustomAreaSymbol { get { return "XOR"; } }	// or '⊕'
		/// <summary>
		/// A three-letter symbol needs a width of 26 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26), not fit in node width
	}
}
