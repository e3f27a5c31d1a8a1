/*
 * Base class for double-to-double nodes. A NaN result counts as invalid unless the operand was
 * already NaN, and a missing operand defaults to 0.
 */
namespace SoltaNor.Lib.Mathematics
{
    public abstract class NUnaryDoubleOperation : NUnaryOperation<double, double>
    {
        #region NUnaryOperation<double,double>

        protected override bool IsValidResult(double value, double result)
        {
            return !double.IsNaN(result) || double.IsNaN(value);
        }

        protected override double OperandDefaultValue
        {
            get { return 0; }
        }

        #endregion
    }
}
