using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// Represents a node which calculates the sine of the specified angle.
	[ResourceNodeInfo("Math_Trig")]
	public class NSine : UnaryDoubleOperation
	{
		/// <summary>
		/// An infinite input gives NaN, which is flagged Invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Sin(value); }
		/// <summary>
		/// Three letters need a width of 26.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
		protected override string CustomAreaSymbol { get {	return "sin"; } }
	}
}
