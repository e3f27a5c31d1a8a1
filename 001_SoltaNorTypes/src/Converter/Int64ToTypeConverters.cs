/*
 * Converter classes that turn one IMDO element type into another, each deriving from
 * AConverter<source, target> and overriding GetValue. GetValue hands the caller's address straight
 * to GetSourceValue and converts the element it gets back. Narrowing conversions clamp the value
 * to the target's minimum or maximum instead of letting it wrap. Widening conversions return the
 * value unchanged. Each class has an internal constructor without a source and one bound to a
 * source IMDO, so only this assembly can create them.
 */
using System;

namespace SoltaNor.Types.Converter
{
    #region Int64

    /// <summary>
    /// Only this converter is declared public; every other class here has the default internal
    /// access.
    /// </summary>
    public class Int64ToInt32 : AConverter<Int64, int>
    {
        internal Int64ToInt32() : base(0) { }
        internal Int64ToInt32(Base.IMDO<Int64> source) : base(source, 0) { }

        public override int GetValue(params int[] addr)
        {
            Int64 value = this.GetSourceValue(addr);

            // Saturates rather than wraps, so 3000000000 becomes 2147483647 and -3000000000
            // becomes -2147483648.
            if (value > Int32.MaxValue) return Int32.MaxValue;
            if (value < Int32.MinValue) return Int32.MinValue;     

            return (int)value;
        }

    }

    class Int64ToInt16 : AConverter<Int64, Int16>
    {
        internal Int64ToInt16() : base(0) { }
        internal Int64ToInt16(Base.IMDO<Int64> source) : base(source, 0) { }

        public override short GetValue(params int[] addr)
        {
            Int64 value = this.GetSourceValue(addr);

            // A source of 70000 returns 32767, where an unchecked cast would wrap it to 4464.
            if (value > Int16.MaxValue) return Int16.MaxValue;
            if (value < Int16.MinValue) return Int16.MinValue;

            return (short)value;
        }
    }

    class Int64ToByte : AConverter<Int64, byte>
    {
        internal Int64ToByte() : base(0) { }
        internal Int64ToByte(Base.IMDO<Int64> source) : base(source, 0) { }
        
        public override byte GetValue(params int[] addr)
        {
            Int64 value = this.GetSourceValue(addr);

            // Negative inputs give 0 and anything above 255 gives 255, so -1 yields 0 rather than
            // 255.
            if (value > Byte.MaxValue) return Byte.MaxValue;
            if (value < Byte.MinValue) return Byte.MinValue;

            return (byte)value;
        }

    }

    class Int64ToDouble : AConverter<Int64, double>
    {
        internal Int64ToDouble() : base(0) { }
        internal Int64ToDouble(Base.IMDO<Int64> source) : base(source, 0) { }

        public override double GetValue(params int[] addr)
        {
            // No clamp is needed because every Int64 fits in double's range, but values beyond
            // 2^53 can round to the nearest representable double.
            return (double)this.GetSourceValue(addr);
        }
    }

    class Int64ToSingle : AConverter<Int64, float>
    {
        internal Int64ToSingle() : base(0) { }
        internal Int64ToSingle(Base.IMDO<Int64> source) : base(source, 0) { }

        public override float GetValue(params int[] addr)
        {
            // float holds every Int64 magnitude, but only 24 bits of precision, so large values
            // round; 16777217 becomes 16777216.
            return (float)this.GetSourceValue(addr);
        }
    }
    #endregion

    #region Int32
    class Int32ToInt64 : AConverter<int, Int64>
    {
        internal Int32ToInt64() : base(0) { }
        internal Int32ToInt64(Base.IMDO<int> source) : base(source, 0) { }
        
        public override Int64 GetValue(params int[] addr)
        {
            // Int32 widens implicitly to Int64 with no loss, so no range checks are needed.
            return this.GetSourceValue(addr);
        }
    }

    class Int32ToInt16 : AConverter<int, Int16>
    {
        internal Int32ToInt16() : base(0) { }
        internal Int32ToInt16(Base.IMDO<int> source) : base(source, 0) { }

        public override short GetValue(params int[] addr)
        {
            int value = this.GetSourceValue(addr);

            // Clamped to the Int16 range, so 40000 gives 32767 and -40000 gives -32768.
            if (value > Int16.MaxValue) return Int16.MaxValue;
            if (value < Int16.MinValue) return Int16.MinValue;        	
            
            return (short)value;

        }
    }

    class Int32ToByte : AConverter<int, byte>
    {
        internal Int32ToByte() : base(0) { }
        internal Int32ToByte(Base.IMDO<int> source) : base(source, 0) { }

        public override byte GetValue(params int[] addr)
        {
            int value = this.GetSourceValue(addr);

            // Covers both sides of the byte range: 256 gives 255 and -1 gives 0.
            if (value > Byte.MaxValue) return Byte.MaxValue;
            if (value < Byte.MinValue) return Byte.MinValue;

            return (byte)value;
            
        }

    }

    class Int32ToDouble : AConverter<int, double>
    {
        internal Int32ToDouble() : base(0) { }
        internal Int32ToDouble(Base.IMDO<int> source) : base(source, 0) { }

        public override double GetValue(params int[] addr)
        {
            return (double)this.GetSourceValue(addr);
        }
    }

    class Int32ToSingle : AConverter<int, float>
    {
        internal Int32ToSingle() : base(0) { }
        internal Int32ToSingle(Base.IMDO<int> source) : base(source, 0) { }

        public override float GetValue(params int[] addr)
        {
            // Above 2^24 not every int has an exact float, so the conversion can round, for
            // example 16777217 to 16777216.
            return (float)this.GetSourceValue(addr);
        }

    }

    #endregion

    #region Int16

    class Int16ToInt64 : AConverter<Int16, Int64>
    {
        internal Int16ToInt64() : base(0) { }
        internal Int16ToInt64(Base.IMDO<Int16> source) : base(source, 0) { }

        public override Int64 GetValue(params int[] addr)
        {
            return this.GetSourceValue(addr);
        }


    }

    class Int16ToInt32 : AConverter<Int16, int>
    {
        internal Int16ToInt32() : base(0) { }
        internal Int16ToInt32(Base.IMDO<Int16> source) : base(source, 0) { }

        public override int GetValue(params int[] addr)
        {
            return this.GetSourceValue(addr);
        }

    }
    class Int16ToByte : AConverter<Int16, byte>
    {
        internal Int16ToByte() : base(0) { }
        internal Int16ToByte(Base.IMDO<Int16> source) : base(source, 0) { }

        public override byte GetValue(params int[] addr)
        {
            Int16 value = this.GetSourceValue(addr);

            // Only the upper bound can trigger for positives: 300 gives 255, while -5 hits the
            // lower check and gives 0.
            if (value > Byte.MaxValue) return Byte.MaxValue;
            if (value < Byte.MinValue) return Byte.MinValue;

            return (byte)value;
        }
    }

    class Int16ToDouble : AConverter<Int16, double>
    {
        internal Int16ToDouble() : base(0) { }
        internal Int16ToDouble(Base.IMDO<Int16> source) : base(source, 0) { }

        public override double GetValue(params int[] addr)
        {
            return (double)this.GetSourceValue(addr);
        }
    }

    class Int16ToSingle : AConverter<Int16, float>
    {
        internal Int16ToSingle() : base(0) { }
        internal Int16ToSingle(Base.IMDO<Int16> source) : base(source, 0) { }

        public override float GetValue(params int[] addr)
        {
            return (float)this.GetSourceValue(addr);
        }
    }
   
   #endregion

    #region Byte
    class ByteToInt64 : AConverter<byte, Int64>
    {
        internal ByteToInt64() : base(0) { }
        internal ByteToInt64(Base.IMDO<byte> source) : base(source, 0) { }

        public override Int64 GetValue(params int[] addr)
        {
            return this.GetSourceValue(addr);
        }
    }

    class ByteToInt32 : AConverter<byte, int>
    {
        internal ByteToInt32() : base(0) { }
        internal ByteToInt32(Base.IMDO<byte> source) : base(source, 0) { }


        public override int GetValue(params int[] addr)
        {
            return this.GetSourceValue(addr);
        }

    }

    class ByteToInt16 : AConverter<byte, Int16>
    {
        internal ByteToInt16() : base(0) { }
        internal ByteToInt16(Base.IMDO<byte> source) : base(source, 0) { }


        public override Int16 GetValue(params int[] addr)
        {
            // Every byte value, 0 to 255, fits in Int16, so the implicit conversion is exact.
            return this.GetSourceValue(addr);
        }

    }
    class ByteToDouble : AConverter<byte, double>
    {
        internal ByteToDouble() : base(0) { }
        internal ByteToDouble(Base.IMDO<byte> source) : base(source, 0) { }

        public override double GetValue(params int[] addr)
        {
            return (double)this.GetSourceValue(addr);
        }
    }

    class ByteToSingle : AConverter<byte, float>
    {
        internal ByteToSingle() : base(0) { }
        internal ByteToSingle(Base.IMDO<byte> source) : base(source, 0) { }

        public override float GetValue(params int[] addr)
        {
            return (float)this.GetSourceValue(addr);
        }
    }
    #endregion

    #region Double
    class DoubleToInt64 : AConverter<double, Int64>
    {
        internal DoubleToInt64() : base(0.0) { }
        internal DoubleToInt64(Base.IMDO<double> source) : base(source, 0.0) { }

        public override Int64 GetValue(params int[] addr)
        {
            // After the range checks, the cast truncates toward zero, so 2.9 becomes 2 and -2.9
            // becomes -2.
            double value = (double)this.GetSourceValue(addr);

            // Uses >= because Int64.MaxValue converts to double as exactly 2^63, which is already
            // out of range for Int64. A source of 2^63 must therefore clamp instead of reaching
            // the cast.
            if (value >= Int64.MaxValue) return Int64.MaxValue;
            // Int64.MinValue is -2^63, which double represents exactly, so a strict comparison
            // keeps that value for the cast.
            if (value < Int64.MinValue) return Int64.MinValue;
            
            return (Int64)value;
        }
    }

    class DoubleToInt32 : AConverter<double, int>
    {
        internal DoubleToInt32() : base(0.0) { }
        internal DoubleToInt32(Base.IMDO<double> source) : base(source, 0.0) {}

        public override int GetValue(params int[] addr)
        {
            double value = (double)this.GetSourceValue(addr);

            // Int32's limits are exact in double, so strict comparisons are enough. A NaN source
            // fails both tests and reaches the cast.
            if (value > Int32.MaxValue) return Int32.MaxValue;
            if (value < Int32.MinValue) return Int32.MinValue;            

            return (int)value;
        }
    }

    class DoubleToInt16 : AConverter<double, Int16>
    {
        internal DoubleToInt16() : base(0.0) { }
        internal DoubleToInt16(Base.IMDO<double> source) : base(source, 0.0) { }


        public override Int16 GetValue(params int[] addr)
        {
            double value = (double)this.GetSourceValue(addr);

            // Positive or negative infinity clamps to 32767 or -32768 here, as any other
            // out-of-range value does.
            if (value > Int16.MaxValue) return Int16.MaxValue;
            if (value < Int16.MinValue) return Int16.MinValue;

            return (Int16)value;
        }
    }
    class DoubleToByte : AConverter<double, byte>
    {
        internal DoubleToByte() : base(0.0) { }
        internal DoubleToByte(Base.IMDO<double> source) : base(source, 0.0) { }

        public override byte GetValue(params int[] addr)
        {
            double value = (double)this.GetSourceValue(addr);

            // Values just below zero, such as -0.5, pass this check, and the cast truncates them
            // to 0.
            if (value > Byte.MaxValue) return Byte.MaxValue;
            if (value < Byte.MinValue) return Byte.MinValue;           

            return (byte)value;
        }
    }

    class DoubleToSingle : AConverter<double, float>
    {
        internal DoubleToSingle() : base(0.0) { }
        internal DoubleToSingle(Base.IMDO<double> source) : base(source, 0.0) { }

        public override float GetValue(params int[] addr)
        {
            double value = (double)this.GetSourceValue(addr);

            // Magnitudes beyond float's range, including infinities, clamp to the largest finite
            // float instead of becoming float infinity.
            if (value > Single.MaxValue) return Single.MaxValue;
            if (value < Single.MinValue) return Single.MinValue;

            return (float)value;

        }
    }
    #endregion

    #region Single

    class SingleToInt64 : AConverter<Single, Int64>
    {
        internal SingleToInt64() : base(0.0f) { }
        internal SingleToInt64(Base.IMDO<Single> source) : base(source, 0.0f) { }

        public override Int64 GetValue(params int[] addr)
        {
            float value = (float)this.GetSourceValue(addr);

            // As in the double version, Int64.MaxValue converts to float as 2^63. Equality
            // therefore has to clamp too.
            if (value >= Int64.MaxValue) return Int64.MaxValue;
            if (value < Int64.MinValue) return Int64.MinValue;

            return (Int64)value;
        }
    }

    class SingleToInt32 : AConverter<Single, int>
    {
        internal SingleToInt32() : base(0.0f) { }
        internal SingleToInt32(Base.IMDO<Single> source) : base(source, 0.0f) { }

        public override int GetValue(params int[] addr)
        {
            float value = (float)this.GetSourceValue(addr);

            // Int32.MaxValue rounds up to 2147483648 when it converts to float. A source equal to
            // that value is out of int range, so >= sends it to the clamp.
            if (value >= Int32.MaxValue) return Int32.MaxValue;
            if (value < Int32.MinValue) return Int32.MinValue;            

            return (int)value;
        }
    }

    class SingleToInt16 : AConverter<Single, Int16>
    {
        internal SingleToInt16() : base(0.0f) { }
        internal SingleToInt16(Base.IMDO<Single> source) : base(source, 0.0f) { }


        public override Int16 GetValue(params int[] addr)
        {
            float value = (float)this.GetSourceValue(addr);

            // Int16's limits are exact in float, so strict comparisons are enough, unlike the
            // Int32 and Int64 versions.
            if (value > Int16.MaxValue) return Int16.MaxValue;
            if (value < Int16.MinValue) return Int16.MinValue;

            return (Int16)value;
        }
    }

    class SingleToByte : AConverter<Single, byte>
    {
        internal SingleToByte() : base(0.0f) { }
        internal SingleToByte(Base.IMDO<Single> source) : base(source, 0.0f) { }

        public override byte GetValue(params int[] addr)
        {
            float value = (float)this.GetSourceValue(addr);

            // Clamps to 0..255 first, so after that the cast only truncates the fractional part,
            // for example 254.7 to 254.
            if (value > Byte.MaxValue) return Byte.MaxValue;
            if (value < Byte.MinValue) return Byte.MinValue;         

            return (byte) value;
        }
    }

    class SingleToDouble : AConverter<Single, double>
    {
        internal SingleToDouble() : base(0.0f) { }
        internal SingleToDouble(Base.IMDO<Single> source) : base(source, 0.0f) { }

        public override double GetValue(params int[] addr)
        {
            // Every float value, including infinities and NaN, has an exact double equivalent, so
            // this widening loses nothing.
            return (double)this.GetSourceValue(addr);

        }
    }
    #endregion

}
