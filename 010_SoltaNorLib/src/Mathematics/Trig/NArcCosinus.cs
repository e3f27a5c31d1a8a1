/*
 * Node applying Math.Acos to a double operand, shown as "acos" in a 32-wide area. Operands outside
 * -1..1 yield NaN, which the base class rejects as invalid.
 */
using System;

using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
    [ResourceNodeInfo("Math_Trig")]
    public class NArcCosinus : NUnaryDoubleOperation
    {
        #region NUnaryDoubleOperation

        protected override double Operation(double value)
        {
            return Math.Acos(value);
        }

        #endregion

        protected override float CustomAreaWidth
        {
            get { return 32; }
        }

        protected override string CustomAreaSymbol
        {
            get { return "acos"; }
        }

    }
}
