using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics
{
	/// <summary>	Represents a simple binary operation which has 2 input ports [a, b] and 1 output port [result], all of type double   </summary>
	public abstract class BinaryDoubleOperation : BinaryOperation<double, double, double>
	{
		protected override double Operand1DefaultValue { get { return 0; } }
		protected override double Operand2DefaultValue { get { return 0; } }

		protected override bool IsResultValid(double a, double b, double result)
		{
			// NaN from any source, for example 0/0 or a NaN operand, marks the output Invalid.
			if (double.IsNaN(result))
				return false; //'output result not valid when it is 'NaN

			// Infinity is valid only when it is propagated from an infinite operand. A new
			// overflow or a division by zero, such as 1/0, is Invalid.
			if (double.IsInfinity(result) && !(double.IsInfinity(a) || double.IsInfinity(b))) //'allow output result to be '±infinity when at least one operand is '±infinity
				return false;

			return true;
		}
	}
}
