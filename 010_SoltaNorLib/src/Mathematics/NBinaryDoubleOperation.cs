/*
 * Base for two-input double nodes with operands defaulting to 0.0. A result is rejected when it is
 * NaN, or when it is infinite while both operands are finite, so 1/0 is invalid but infinity plus
 * 1 is not.
 */
namespace SoltaNor.Lib.Mathematics
  {
  public abstract class NBinaryDoubleOperation : NBinaryOperation<double, double, double> 
    {
    protected override double Operand1DefaultValue { get { return 0.0; } }

    protected override double Operand2DefaultValue { get { return 0.0; } }

    protected override bool IsResultValid(double a, double b, double result)
      {
      return double.IsNaN(result) == false
             && (double.IsInfinity(result) == false
                 || double.IsInfinity(a) || double.IsInfinity(b));
      }
    }
  }
