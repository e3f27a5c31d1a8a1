using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// Represents a node which returns the angle whose cosine is the specified number.
	[ResourceNodeInfo("Math_Trig")]
	public class NArcCosine : UnaryDoubleOperation
	{
		/// <summary>
		/// Inputs outside [-1, 1] give NaN and are flagged Invalid.
		/// </summary>
		protected override double Operation(double value) { return System.Math.Acos(value); }
		/// <summary>
		/// Four letters need a width of 32.
		/// </summary>
		protected override float CustomAreaWidth { get { return 32f; } }	//'Wider than normal (32)
		protected override string CustomAreaSymbol { get {	return "acos"; } }	// or 'cos₍-1₎'
	}
}
