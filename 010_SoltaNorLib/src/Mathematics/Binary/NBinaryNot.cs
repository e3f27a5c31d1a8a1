using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Binary
{
	/// Represent a node which calculates the bitwise complement on a integer.
	[ResourceNodeInfo("Math_Binary")]
	public class NBinaryNot : NUnaryOperation<long, long>
	{	//'Generates
		/// <summary>
		/// Bitwise complement of a two's-complement long equals -value - 1, so the default 0 yields
		/// -1 and long.MinValue yields long.MaxValue.
		/// </summary>
		protected override long Operation(long value) {	return ~value;	}
		protected override long OperandDefaultValue { get { return 0; } }

		/// <summary>
		/// Every long has a complement that is a long, so no input can overflow or produce an
		/// invalid result.
		/// </summary>
		protected override bool IsValidResult(long value, long result)
		{	//'Always valid
			return true;
		}

		protected override string CustomAreaSymbol { get { return "NOT"; } }	// or '¬'
		/// <summary>
		/// Width grows to 26 because the three-letter symbol does not fit the default 18-unit
		/// custom area.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26), not fit in node width
	}
}
