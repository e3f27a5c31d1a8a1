using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// Represents a node which calculates the cosine of the specified angle.
	[ResourceNodeInfo("Math_Trig")]
	public class NCosine : UnaryDoubleOperation
	{
		/// <summary>
		/// An infinite input gives NaN, which is flagged Invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Cos(value); }
		/// <summary>
		/// Three letters need a width of 26.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
		protected override string CustomAreaSymbol { get {	return "cos"; } }
	}
}
