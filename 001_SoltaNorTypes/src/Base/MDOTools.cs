/*
 * Builds an array of an IMDO's extent along each dimension, stored 0-based but queried 1-based.
 */
namespace SoltaNor.Types.Base
{
    public static class MDOTools
    {
        public static int[] GetSize<T>(IMDO<T> mdo)
        {
            int[] size = new int[mdo.DimensionCount];
            for (int i = 0; i < mdo.DimensionCount; i++)
            {
                size[i] = mdo.GetSize(i+1);
            }
            return size;
        }
    }
}
