/*
 * Type converter for two-dimensional numeric data. CheckSupport accepts converting any rank-2
 * array to IMDO, and converting between float and double matrices from either a raw 2D array or a
 * Matrix. DoConversion builds a Matrix of the array's element type through reflection for the IMDO
 * target. Otherwise it copies element by element into a new Matrix of the other precision. Any
 * other input throws NotSupportedException.
 */
using System;
using System.Reflection;
using SoltaNor.Core;
using SoltaNor.Types.Base;

namespace SoltaNor.Lib
{
    public class MatrixConverter : ITypeConverter
    {
        public bool CheckSupport(Type to, Type from)
        {
            if (to == typeof(IMDO) && from.IsArray && from.GetArrayRank() == 2)
            {
                return true;
            }
            if (to == typeof(IMDO<float>) || to == typeof(Matrix<float>))
            {
                if (from == typeof(double[,]) || from == typeof(Matrix<double>))
                {
                    return true;
                }
            }
            if (to == typeof(IMDO<double>) || to == typeof(Matrix<double>))
            {
                if (from == typeof(float[,]) || from == typeof(Matrix<float>))
                {
                    return true;
                }
            }
            return false;
        }

        public object DoConversion(object o, Type to)
        {
            if (to == typeof(IMDO))
            {
                Type arrayType = o.GetType();
                // Example: a double[,] becomes Matrix<double>, built through the Matrix
                // constructor that takes a double[,].
                Type matrixType = typeof(Matrix<>).MakeGenericType(new Type[] { arrayType.GetElementType() });
                ConstructorInfo ctor = matrixType.GetConstructor(new Type[] { arrayType });
                return ctor.Invoke(new object[] { o });
            }
            // The branch is chosen from the input's type rather than from to; CheckSupport pairs
            // double sources only with float targets.
            if (o is double[,] || o is Matrix<double>)
            {
                // A raw array is first cast to Matrix<double>, so both kinds of input go through
                // the same copy.
                Matrix<double> source = o is double[,] ? (Matrix<double>)(double[,])o : (Matrix<double>)o;
                // The constructor takes width, then height; the data arrays are indexed [x, y]
                // with x along the width.
                Matrix<float> target = new Matrix<float>(source.Width, source.Height);
                double[,] sourceData = (double[,])source;
                float[,] targetData = (float[,])target;
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        // Narrowing to float can lose precision, and doubles beyond float range
                        // become infinity.
                        targetData[x, y] = (float)sourceData[x, y];
                    }
                }
                return target;
            }
            if (o is float[,] || o is Matrix<float>)
            {
                Matrix<float> source = o is float[,] ? (Matrix<float>)(float[,])o : (Matrix<float>)o;
                Matrix<double> target = new Matrix<double>(source.Width, source.Height);
                float[,] sourceData = (float[,])source;
                double[,] targetData = (double[,])target;
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        // Widening float to double is exact.
                        targetData[x, y] = sourceData[x, y];
                    }
                }
                return target;
            }
            throw new NotSupportedException();
        }
    }
}
