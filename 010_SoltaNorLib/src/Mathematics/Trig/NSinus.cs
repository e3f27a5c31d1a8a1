/*
 * Node computing Math.Sin of an operand in radians, shown as "sin" in a 26-wide area. An infinite
 * operand yields NaN, which the base class rejects as invalid.
 */
using System;

using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Trig
{
    [ResourceNodeInfo("Math_Trig")]
    public class NSinus : NUnaryDoubleOperation
    {
        #region NUnaryDoubleOperation

        protected override double Operation(double value)
        {
            return Math.Sin(value);
        }

        #endregion

        protected override float CustomAreaWidth
        {
            get { return 26; }
        }

        protected override string CustomAreaSymbol
        {
            get { return "sin"; }
        }

    }
}
