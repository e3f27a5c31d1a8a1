using System.Collections.Generic;

namespace SoltaNor.Types.Base
{
    public static class NumericTools
    {
        /// <summary>
        /// The smallest cell over all dimensions; default(T) when there are no cells.
        /// </summary>
        public static T Min<T>(IMDO<T> mdo)
        {
            return Extreme(mdo, -1);
        }

        /// <summary>
        /// The largest cell over all dimensions; default(T) when there are no cells.
        /// </summary>
        public static T Max<T>(IMDO<T> mdo)
        {
            return Extreme(mdo, 1);
        }

        private static T Extreme<T>(IMDO<T> mdo, int sign)
        {
            int[] size = MDOTools.GetSize(mdo);
            int count = size.Length == 0 ? 0 : 1;
            foreach (int s in size)
                count *= s;

            T result = default(T);
            int[] addr = new int[size.Length];
            for (int i = 0; i < count; i++)
            {
                T value = mdo.GetValue(addr);
                if (i == 0 || Comparer<T>.Default.Compare(value, result) * sign > 0)
                    result = value;
                // Steps the address like an odometer, the first dimension fastest.
                for (int d = 0; d < addr.Length && ++addr[d] == size[d]; d++)
                    addr[d] = 0;
            }
            return result;
        }
    }
}
