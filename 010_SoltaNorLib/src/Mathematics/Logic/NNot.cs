using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Logic
{
	/// Represents a node which calculates the logical NOT of a Boolean value.
	[ResourceNodeInfo("Math_Logic")]
	public class NNot : NUnaryOperation<bool, bool>
	{
		/// <summary>
		/// Under the default false input, an unconnected NNot outputs true.
		/// </summary>
		protected override bool Operation(bool value) { return !value; }
		protected override bool OperandDefaultValue { get { return false; } }

		/// <summary>
		/// A bool always has a negation, so no input marks the result invalid.
		/// </summary>
		protected override bool IsValidResult(bool value, bool result)
		{   //'Always valid		
			return true;
		}

		protected override string CustomAreaSymbol { get { return "not"; } }	// or '¬'
		/// <summary>
		/// Three letters need a width of 24 instead of the default 18.
		/// </summary>
		protected override float CustomAreaWidth { get { return 24f; } }	//'Wider than normal (24)
	}
}
