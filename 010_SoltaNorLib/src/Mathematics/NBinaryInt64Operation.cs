/*
 * Base for two-input 64-bit integer nodes: both operands default to 0 and every result is accepted
 * as valid.
 */
namespace SoltaNor.Lib.Mathematics
  {
  public abstract class NBinaryInt64Operation : NBinaryOperation<long, long, long>
    {
    protected override long Operand1DefaultValue { get { return 0; } }

    protected override long Operand2DefaultValue { get { return 0; } }

    protected override bool IsResultValid(long a, long b, long result)
      {
      return true;
      }
    }
  }
