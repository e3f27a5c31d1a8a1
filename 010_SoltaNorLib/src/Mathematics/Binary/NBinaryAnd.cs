/*
 * Node computing the bitwise AND of two 64-bit integers, both defaulting to 0, drawn with the
 * symbol "AND" in a box widened to fit it.
 */
using SoltaNor.Ext.Visual;
using SoltaNor.Core;

namespace SoltaNor.Lib.Mathematics.Binary
{
    [ResourceNodeInfo("Math_Binary")]
    public class NBinaryAnd : BinaryInt64Operation
    {
        protected override long Operation(long a, long b)
        {
            // Example: 12 (1100) AND 10 (1010) gives 8 (1000).
            return a & b;
        }

        protected override string CustomAreaSymbol
        {
            get
            {
                return "AND";
            }
        }

        protected override float CustomAreaWidth
        {
            get
            {
                return 26;
            }
        }
    }
}
