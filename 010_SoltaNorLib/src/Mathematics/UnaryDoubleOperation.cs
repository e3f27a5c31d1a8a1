using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Lib.Mathematics
{
	/// Represents a simple unary operation which has 1 input port [value] and 1 output port [result], both of type double
	public abstract class UnaryDoubleOperation : NUnaryOperation<double, double>
	{
		/// <summary>
		/// NaN is invalid only when it is newly produced, for example Sqrt(-1). A NaN input passed
		/// through stays valid.
		/// </summary>
		protected override bool IsValidResult(double value, double result)
		{	//'('value' is not NaN) ⇒ ('result' not be NaN)
			return (!double.IsNaN(result)) || (double.IsNaN(value));
		}

		/// <summary>
		/// Subclasses such as the logarithms override this default of 0 where 0 is outside the
		/// function's domain.
		/// </summary>
		protected override double OperandDefaultValue { get { return 0; } }
	}
}
