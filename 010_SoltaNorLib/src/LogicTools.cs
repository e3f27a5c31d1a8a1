/*
 * Turns an arbitrary token value into a boolean for condition ports. A bool is returned as is, and
 * each numeric type is false only when equal to zero. Strings are false when they equal
 * bool.FalseString, are empty, are "null", "zero" or "false" in any case, or parse as a number
 * equal to zero. Any other non-null object counts as true, and null counts as false.
 */
using System;

namespace SoltaNor.Lib
{
    static class LogicTools
    {
        public static bool GenerateDescision(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is byte)
            {
                if ((byte)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is short)
            {
                if ((short)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is int)
            {
                if ((int)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is long)
            {
                if ((long)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is float)
            {
                // For float and double, NaN is not equal to 0 and gives true, while negative zero
                // equals 0 and gives false.
                if ((float)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is double)
            {
                if ((double)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is decimal)
            {
                if ((decimal)value == 0)
                {
                    return false;
                }
                return true;
            }
            if (value is string)
            {
                string s = (string)value;
                // Exact match against "True" and "False"; other casings fall through to the checks
                // below, so "TRUE" ends up true after the number parse fails.
                if (s.Equals(bool.TrueString))
                {
                    return true;
                }
                if (s.Equals(bool.FalseString))
                {
                    return false;
                }
                if (s.Equals("") || s.Equals("null", StringComparison.InvariantCultureIgnoreCase) || s.Equals("zero", StringComparison.InvariantCultureIgnoreCase) || s.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
                try
                {
                    if (Convert.ToDouble(s) == 0)
                    {
                        return false;
                    }
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
                return true;
            }

            // Reached for any other type, including null.
            return value != null;
        }
    }
}
