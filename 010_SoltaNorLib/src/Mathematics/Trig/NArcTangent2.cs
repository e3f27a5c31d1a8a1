using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
	/// <summary>	Represents a node which calculates the angle whose tangent is the quotient of two specified numbers.   </summary>
    [ResourceNodeInfo("Math_Trig")]
    public class NArcTangent2 : BinaryDoubleOperation
    {	//'Generates
        /// <summary>
        /// Math.Atan2 takes y first, so operand a is y; the result lies in [-π, π].
        /// </summary>
        protected override double Operation(double a, double b) {	return System.Math.Atan2(a, b);	}
        /// <summary>
        /// The ports are renamed to y and x so the order of the arguments can be seen on the node.
        /// </summary>
        protected override string Operand1Name { get { return "y"; } }
        protected override string Operand2Name { get { return "x"; } }
        /// <summary>
        /// Five characters need a width of 38.
        /// </summary>
        protected override float CustomAreaWidth { get { return 38f; } }	//'Wider than normal (38)
        protected override string CustomAreaSymbol { get { return "atan2"; } }	// or 'tan₍-1₎' or '∠'
    }
}
