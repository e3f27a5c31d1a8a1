/*
 * Base for operations on two long inputs with a long result. Both operands default to 0 and every
 * result counts as valid, so subclasses supply only the operation and its symbol.
 */
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics
{
    public abstract class BinaryInt64Operation : BinaryOperation<long, long, long>
    {
        protected override long Operand1DefaultValue
        {
            get
            {
                return 0;
            }
        }

        protected override long Operand2DefaultValue
        {
            get
            {
                return 0;
            }
        }

        protected override bool IsResultValid(long a, long b, long result)
        {
            return true;
        }
    }
}
