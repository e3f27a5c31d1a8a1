/*
 * Base for two-input boolean nodes: both operands default to false and every result is treated as
 * valid.
 */
namespace SoltaNor.Lib.Mathematics
  {
  public abstract class NBinaryBooleanOperation : NBinaryOperation<bool, bool, bool>
    {
    protected override bool Operand1DefaultValue { get { return false; } }

    protected override bool Operand2DefaultValue { get { return false; } }

    protected override bool IsResultValid(bool a, bool b, bool result)
      {
      return true;
      }
    }
  }
