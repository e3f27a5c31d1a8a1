/*
 * Node applying Math.Asin to a double operand, shown as "asin" in a 32-wide area. Operands outside
 * -1..1 yield NaN, which the base class rejects as invalid.
 */
using System;

using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
    [ResourceNodeInfo("Math_Trig")]
    public class NArcSinus : NUnaryDoubleOperation
    {
        #region NUnaryDoubleOperation

        protected override double Operation(double value)
        {
            return Math.Asin(value);
        }

        #endregion

        protected override float CustomAreaWidth
        {
            get { return 32; }
        }

        protected override string CustomAreaSymbol
        {
            get { return "asin"; }
        }

    }
}
