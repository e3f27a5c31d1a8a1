/*
 * Finds the smallest or largest element of double, int or IComparable arrays by a single linear
 * scan. The double and int versions start from the type's extreme value, so an empty array returns
 * that extreme, for example int.MaxValue from Min. The IComparable versions start from the
 * caller's bound and return it when no element beats it. Most overloads throw ArgumentException on
 * a null array.
 */
using System;

namespace SoltaNor.Lib.Mathematics
{
    public static class MathTools
    {

        public static double Min(double[] a)
        {
            if (a == null)
            {
                throw new ArgumentException("Der Parameter a darf nicht null sein.");
            }

            // NaN fails every < comparison, so NaN elements are skipped, and an array holding only
            // NaN returns double.MaxValue.
            double min = double.MaxValue;
            foreach (double v in a)
            {
                if (v < min)
                {
                    min = v;
                }
            }
            return min;
        }

        public static int Min(int[] a)
        {
            int min = int.MaxValue;
            foreach (int v in a)
            {
                if (v < min)
                {
                    min = v;
                }
            }
            return min;
        }

        public static IComparable Min(IComparable[] a, IComparable max)
        {
            if (a == null)
            {
                throw new ArgumentException("Der Parameter a darf nicht null sein.");
            }

            IComparable min = max;
            foreach (IComparable v in a)
            {
                // The comparison is strict, so an element equal to the bound leaves the bound as
                // the result. For {3, 5} with bound 10 the result is 3.
                if (v.CompareTo(min) < 0)
                {
                    min = v;
                }
            }
            return min;
        }

        public static double Max(double[] a)
        {
            if (a == null)
            {
                throw new ArgumentException("Der Parameter a darf nicht null sein.");
            }

            double max = double.MinValue;
            foreach (double v in a)
            {
                if (v > max)
                {
                    max = v;
                }
            }
            return max;
        }

        public static int Max(int[] a)
        {
            if (a == null)
            {
                throw new ArgumentException("Der Parameter a darf nicht null sein.");
            }

            int max = int.MinValue;
            foreach (int v in a)
            {
                if (v > max)
                {
                    max = v;
                }
            }
            return max;
        }

        public static IComparable Max(IComparable[] a, IComparable max)
        {
            if (a == null)
            {
                throw new ArgumentException("Der Parameter a darf nicht null sein.");
            }

            IComparable m = max;
            foreach (IComparable v in a)
            {
                // Mirrors Min: the comparison is strict, so for {3, 5} with bound 10 the bound 10
                // is returned.
                if (v.CompareTo(m) > 0)
                {
                    m = v;
                }
            }
            return m;
        }

    }
}
