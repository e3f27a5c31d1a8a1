using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Binary
{
	/// Represent a node which calculates the bitwise or of two integers.
	[ResourceNodeInfo("Math_Binary")]
	public class NBinaryOr : BinaryInt64Operation
	{	//'Generates
		/// <summary>
		/// OR of two longs never overflows; for example 4 | 1 gives 5.
		/// </summary>
		protected override long Operation(long a, long b) {	return a | b;	}
		protected override string CustomAreaSymbol { get { return "OR"; } }	// or '∨'		
		/// <summary>
		/// Two letters need a width of 20 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 20f; } }	//'Wider than normal (20)
	}
}
