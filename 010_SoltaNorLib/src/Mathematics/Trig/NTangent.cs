using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// <summary>	Represents a node which calculates the tangent of the specified angle.   </summary>
	[ResourceNodeInfo("Math_Trig")]
	public class NTangent : UnaryDoubleOperation
	{
		/// <summary>
		/// Near odd multiples of π/2 the result is large but finite, because a double cannot hold
		/// π/2 exactly.
		/// </summary>
		protected override double Operation(double value) {	return System.Math.Tan(value); }
		/// <summary>
		/// Three letters need a width of 26.
		/// </summary>
		protected override float CustomAreaWidth { get { return 26f; } }	//'Wider than normal (26)
		protected override string CustomAreaSymbol { get { return "tan"; } }
	}
}
