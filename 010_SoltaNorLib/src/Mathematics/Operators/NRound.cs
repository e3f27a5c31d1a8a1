using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Operators
{
	/// Represents a node which rounds a number to the nearest Integer.
	[ResourceNodeInfo("Math_Ops")]
	public class NRound : UnaryDoubleOperation
	{
		/// <summary>
		/// Math.Round with one argument rounds halves to the even neighbour, so 2.5 gives 2 and 3.5
		/// gives 4.
		/// </summary>
		protected override double Operation(double value) {	return System.Math.Round(value); }
		/// <summary>
		/// Five letters need a width of 42.
		/// </summary>
		protected override float CustomAreaWidth { get { return 42f; } }	//'Wider than normal (42)
		protected override string CustomAreaSymbol { get { return "round"; } }
	}
}
