using System;
using System.Reflection;
using SoltaNor.Types.Base;

namespace SoltaNor.Types.Converter
{
    /// <summary>
    /// The numeric element types the converters join; each is named as its CLR type.
    /// </summary>
    public enum NumericDataType
    {
        Byte,
        Int16,
        Int32,
        Int64,
        Single,
        Double
    }

    public static class MDOConverter
    {
        /// <summary>
        /// The first type argument of a generic type (float for IMDO&lt;float&gt;), else null.
        /// </summary>
        public static Type GetFirstGenericParameter(Type type)
        {
            return type != null && type.IsGenericType ? type.GetGenericArguments()[0] : null;
        }

        public static NumericDataType GetNumericConst(Type type)
        {
            return (NumericDataType)Enum.Parse(typeof(NumericDataType), type.Name);
        }

        /// <summary>
        /// Reads value, an IMDO of the type 'from', as an IMDO of the type 'to' through the
        /// converter named {from}To{to}, e.g. Int32ToDouble. The same type gives value itself.
        /// </summary>
        public static IMDO Convert(NumericDataType from, NumericDataType to, object value)
        {
            if (from == to) return (IMDO)value;

            Type converter = typeof(MDOConverter).Assembly.GetType(
                typeof(MDOConverter).Namespace + "." + from + "To" + to, true);
            return (IMDO)Activator.CreateInstance(converter,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { value }, null);
        }
    }
}
