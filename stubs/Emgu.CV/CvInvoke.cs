// Stands in for Emgu CV's CvInvoke (Emgu CV is not served here): the functions 014 calls, done in
// managed code on the images their pointers lead back to.
using System;
using System.Collections.Generic;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.Util;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        #region Per pixel, two images
        public static void cvAdd(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask) { Two(src1, src2, dst, mask, (a, b) => a + b); }
        public static void cvSub(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask) { Two(src1, src2, dst, mask, (a, b) => a - b); }
        public static void cvAbsDiff(IntPtr src1, IntPtr src2, IntPtr dst) { Two(src1, src2, dst, IntPtr.Zero, (a, b) => Math.Abs(a - b)); }
        public static void cvMax(IntPtr src1, IntPtr src2, IntPtr dst) { Two(src1, src2, dst, IntPtr.Zero, Math.Max); }
        public static void cvMin(IntPtr src1, IntPtr src2, IntPtr dst) { Two(src1, src2, dst, IntPtr.Zero, Math.Min); }
        public static void cvMul(IntPtr src1, IntPtr src2, IntPtr dst, double scale) { Two(src1, src2, dst, IntPtr.Zero, (a, b) => scale * a * b); }

        /// <summary>scale * src1 / src2; 0 where src2 is 0.</summary>
        public static void cvDiv(IntPtr src1, IntPtr src2, IntPtr dst, double scale) { Two(src1, src2, dst, IntPtr.Zero, (a, b) => b == 0 ? 0 : scale * a / b); }

        public static void cvAnd(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask) { Bitwise(src1, src2, dst, mask, (a, b) => a & b); }
        public static void cvOr(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask) { Bitwise(src1, src2, dst, mask, (a, b) => a | b); }
        public static void cvXor(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask) { Bitwise(src1, src2, dst, mask, (a, b) => a ^ b); }

        /// <summary>255 where the comparison holds, else 0.</summary>
        public static void cvCmp(IntPtr src1, IntPtr src2, IntPtr dst, CMP_TYPE cmpOp) { Two(src1, src2, dst, IntPtr.Zero, (a, b) => Compare(a, b, cmpOp)); }
        #endregion

        #region Per pixel, image and scalar
        public static void cvAddS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { One(src, dst, mask, (a, c) => a + value[c]); }
        public static void cvSubS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { One(src, dst, mask, (a, c) => a - value[c]); }
        public static void cvSubRS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { One(src, dst, mask, (a, c) => value[c] - a); }
        public static void cvAndS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { BitwiseS(src, value, dst, mask, (a, b) => a & b); }
        public static void cvOrS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { BitwiseS(src, value, dst, mask, (a, b) => a | b); }
        public static void cvXorS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask) { BitwiseS(src, value, dst, mask, (a, b) => a ^ b); }
        public static void cvMaxS(IntPtr src, double value, IntPtr dst) { One(src, dst, IntPtr.Zero, (a, c) => Math.Max(a, value)); }
        public static void cvMinS(IntPtr src, double value, IntPtr dst) { One(src, dst, IntPtr.Zero, (a, c) => Math.Min(a, value)); }
        public static void cvCmpS(IntPtr src, double value, IntPtr dst, CMP_TYPE cmpOp) { One(src, dst, IntPtr.Zero, (a, c) => Compare(a, value, cmpOp)); }
        public static void cvConvertScale(IntPtr src, IntPtr dst, double scale, double shift) { One(src, dst, IntPtr.Zero, (a, c) => a * scale + shift); }
        public static void cvExp(IntPtr src, IntPtr dst) { One(src, dst, IntPtr.Zero, (a, c) => Math.Exp(a)); }
        public static void cvLog(IntPtr src, IntPtr dst) { One(src, dst, IntPtr.Zero, (a, c) => Math.Log(Math.Abs(a))); }

        /// <summary>A non-integer power is taken of the absolute value.</summary>
        public static void cvPow(IntPtr src, IntPtr dst, double power) { One(src, dst, IntPtr.Zero, (a, c) => Math.Pow(power == Math.Floor(power) ? a : Math.Abs(a), power)); }

        public static void cvNot(IntPtr src, IntPtr dst)
        {
            Px s = Get(src);
            One(src, dst, IntPtr.Zero, (a, c) => FromBits(~Bits(a, s.Depth), s.Depth));
        }

        public static void cvThreshold(IntPtr src, IntPtr dst, double threshold, double maxValue, THRESH thresholdType)
        {
            One(src, dst, IntPtr.Zero, (a, c) =>
            {
                bool above = a > threshold;
                switch (thresholdType)
                {
                    case THRESH.CV_THRESH_BINARY: return above ? maxValue : 0;
                    case THRESH.CV_THRESH_BINARY_INV: return above ? 0 : maxValue;
                    case THRESH.CV_THRESH_TRUNC: return above ? threshold : a;
                    case THRESH.CV_THRESH_TOZERO: return above ? a : 0;
                    default: return above ? 0 : a;
                }
            });
        }

        /// <summary>255 where lower &lt;= value &lt; upper in every channel, else 0.</summary>
        public static void cvInRangeS(IntPtr src, MCvScalar lower, MCvScalar upper, IntPtr dst)
        {
            Px s = Get(src), d = Get(dst);
            Fits(s, d);
            for (int p = 0; p < s.Rows * s.Cols; p++)
            {
                bool inside = true;
                for (int c = 0; c < s.Channels; c++)
                    inside &= lower[c] <= s.V[p * s.Channels + c] && s.V[p * s.Channels + c] < upper[c];
                for (int c = 0; c < d.Channels; c++)
                    d.V[p * d.Channels + c] = inside ? 255 : 0;
            }
            d.Image.Write(d.V);
        }
        #endregion

        #region Geometry
        /// <summary>flipMode 0: rows reversed (upside down); above 0: columns reversed; below 0: both.</summary>
        public static void cvFlip(IntPtr src, IntPtr dst, int flipMode)
        {
            Px s = Get(src);
            Px d = Get(dst);
            Fits(s, d);
            d.Map((y, x, c) => s.At(flipMode > 0 ? y : s.Rows - 1 - y, flipMode == 0 ? x : s.Cols - 1 - x, c));
        }

        public static void cvResize(IntPtr src, IntPtr dst, INTER interpolation)
        {
            Px s = Get(src), d = Get(dst);
            Separable(s, d, Scale(d.Rows, s.Rows, interpolation), Scale(d.Cols, s.Cols, interpolation));
        }

        /// <summary>Gaussian 5x5 blur, then every second row and column.</summary>
        public static void cvPyrDown(IntPtr src, IntPtr dst, FILTER_TYPE filter)
        {
            Px s = Get(src), d = Get(dst);
            Separable(s, d, Pyramid(d.Rows, s.Rows, false), Pyramid(d.Cols, s.Cols, false));
        }

        /// <summary>Zeros between the rows and columns, then the Gaussian 5x5 times 4.</summary>
        public static void cvPyrUp(IntPtr src, IntPtr dst, FILTER_TYPE filter)
        {
            Px s = Get(src), d = Get(dst);
            Separable(s, d, Pyramid(d.Rows, s.Rows, true), Pyramid(d.Cols, s.Cols, true));
        }
        #endregion

        #region Filters
        /// <summary>
        /// param1 x param2 (0: param1) window; Gaussian sigma param3 (0: from the size); the
        /// median over param1 x param1; bilateral: diameter param1, colour sigma param3, space
        /// sigma param4.
        /// </summary>
        public static void cvSmooth(IntPtr src, IntPtr dst, SMOOTH_TYPE type, int param1, int param2, double param3, double param4)
        {
            Px s = Get(src), d = Get(dst);
            Fits(s, d);
            if (param2 == 0) param2 = param1;
            switch (type)
            {
                case SMOOTH_TYPE.CV_BLUR_NO_SCALE:
                case SMOOTH_TYPE.CV_BLUR:
                    double w = type == SMOOTH_TYPE.CV_BLUR ? 1.0 / (param1 * param2) : 1;
                    Separable(s, d, Kernel(s.Rows, Box(param2, 1)), Kernel(s.Cols, Box(param1, w)));
                    break;
                case SMOOTH_TYPE.CV_GAUSSIAN:
                    if (param1 == 0) param1 = param2 = 2 * (int)Math.Ceiling(3 * param3) + 1;
                    Separable(s, d, Kernel(s.Rows, Gauss(param2, param4 != 0 ? param4 : param3)), Kernel(s.Cols, Gauss(param1, param3)));
                    break;
                case SMOOTH_TYPE.CV_MEDIAN:
                    d.Map((y, x, c) =>
                    {
                        List<double> v = Window(s, y, x, c, param1 / 2);
                        v.Sort();
                        return v[v.Count / 2];
                    });
                    break;
                default:
                    int r = param1 / 2;
                    if (param3 <= 0) param3 = 1;
                    if (param4 <= 0) param4 = 1;
                    d.Map((y, x, c) =>
                    {
                        double sum = 0, norm = 0;
                        for (int i = -r; i <= r; i++)
                            for (int j = -r; j <= r; j++)
                            {
                                double v = s.At(Border(y + i, s.Rows), Border(x + j, s.Cols), c), dv = v - s.At(y, x, c);
                                double k = Math.Exp(-(i * i + j * j) / (2 * param4 * param4) - dv * dv / (2 * param3 * param3));
                                sum += k * v;
                                norm += k;
                            }
                        return sum / norm;
                    });
                    break;
            }
        }

        /// <summary>Derivative xorder, yorder; an aperture of 1 takes no smoothing across the derivative.</summary>
        public static void cvSobel(IntPtr src, IntPtr dst, int xorder, int yorder, int apertureSize)
        {
            Px s = Get(src), d = Get(dst);
            Fits(s, d);
            Separable(s, d, Kernel(s.Rows, Derivative(yorder, apertureSize)), Kernel(s.Cols, Derivative(xorder, apertureSize)));
        }

        /// <summary>Sum of the second derivatives in x and in y.</summary>
        public static void cvLaplace(IntPtr src, IntPtr dst, int apertureSize)
        {
            Px s = Get(src), d = Get(dst);
            Fits(s, d);
            double[] xx = Filtered(s, Kernel(s.Rows, Derivative(0, apertureSize)), Kernel(s.Cols, Derivative(2, apertureSize)), s.Rows, s.Cols);
            double[] yy = Filtered(s, Kernel(s.Rows, Derivative(2, apertureSize)), Kernel(s.Cols, Derivative(0, apertureSize)), s.Rows, s.Cols);
            for (int i = 0; i < xx.Length; i++) xx[i] += yy[i];
            d.Image.Write(xx);
        }

        /// <summary>Minimum over the 3x3 neighbourhood inside the image (element IntPtr.Zero), iterations times.</summary>
        public static void cvErode(IntPtr src, IntPtr dst, IntPtr element, int iterations) { Morphology(src, dst, iterations, Math.Min); }

        /// <summary>Maximum over the 3x3 neighbourhood inside the image, iterations times.</summary>
        public static void cvDilate(IntPtr src, IntPtr dst, IntPtr element, int iterations) { Morphology(src, dst, iterations, Math.Max); }

        /// <summary>One score per template position, summed over the channels.</summary>
        public static void cvMatchTemplate(IntPtr image, IntPtr templ, IntPtr result, TM_TYPE method)
        {
            Px s = Get(image), t = Get(templ), d = Get(result);
            if (t.Channels != s.Channels || d.Rows != s.Rows - t.Rows + 1 || d.Cols != s.Cols - t.Cols + 1)
                throw new ArgumentException("Sizes of input arguments do not match");
            bool coeff = method == TM_TYPE.CV_TM_CCOEFF || method == TM_TYPE.CV_TM_CCOEFF_NORMED;
            int n = t.Rows * t.Cols, ch = s.Channels;
            double[] tMean = new double[ch];
            for (int i = 0; i < t.V.Length; i++) tMean[i % ch] += coeff ? t.V[i] / n : 0;
            d.Map((y, x, c0) =>
            {
                double[] iMean = new double[ch];
                if (coeff)
                    for (int i = 0; i < t.Rows; i++)
                        for (int j = 0; j < t.Cols; j++)
                            for (int c = 0; c < ch; c++) iMean[c] += s.At(y + i, x + j, c) / n;
                double sq = 0, cross = 0, tt = 0, ii = 0;
                for (int i = 0; i < t.Rows; i++)
                    for (int j = 0; j < t.Cols; j++)
                        for (int c = 0; c < ch; c++)
                        {
                            double a = s.At(y + i, x + j, c) - iMean[c], b = t.At(i, j, c) - tMean[c];
                            sq += (a - b) * (a - b);
                            cross += a * b;
                            tt += b * b;
                            ii += a * a;
                        }
                switch (method)
                {
                    case TM_TYPE.CV_TM_SQDIFF: return sq;
                    case TM_TYPE.CV_TM_SQDIFF_NORMED: return sq / Math.Sqrt(tt * ii);
                    case TM_TYPE.CV_TM_CCORR:
                    case TM_TYPE.CV_TM_CCOEFF: return cross;
                    default: return cross / Math.Sqrt(tt * ii);
                }
            });
        }
        #endregion

        #region Helpers
        /// <summary>An image's values and shape, read through the pointer.</summary>
        private sealed class Px
        {
            public IPixels Image;
            public int Rows, Cols, Channels;
            public TypeCode Depth;
            public double[] V;

            public double At(int y, int x, int c) { return V[(y * Cols + x) * Channels + c]; }

            /// <summary>Sets every value from f(row, column, channel) and writes the image.</summary>
            public void Map(Func<int, int, int, double> f)
            {
                double[] r = new double[V.Length];
                for (int y = 0; y < Rows; y++)
                    for (int x = 0; x < Cols; x++)
                        for (int c = 0; c < Channels; c++)
                            r[(y * Cols + x) * Channels + c] = f(y, x, c);
                Image.Write(r);
            }
        }

        private static Px Get(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return null;
            IPixels p = Handles.Image(ptr);
            return new Px { Image = p, Rows = p.Rows, Cols = p.Cols, Channels = p.Channels, Depth = p.Depth, V = p.Read() };
        }

        /// <summary>The library's error for arrays of different sizes.</summary>
        private static void Fits(Px a, Px b)
        {
            if (a.Rows != b.Rows || a.Cols != b.Cols)
                throw new ArgumentException("Sizes of input arguments do not match");
        }

        /// <summary>Writes r into dst where the mask is not 0 (everywhere without a mask).</summary>
        private static void Put(Px d, double[] r, IntPtr mask)
        {
            Px m = Get(mask);
            if (m != null)
            {
                Fits(d, m);
                for (int i = 0; i < r.Length; i++)
                    if (m.V[i / d.Channels * m.Channels] == 0) r[i] = d.V[i];
            }
            d.Image.Write(r);
        }

        private static void Two(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask, Func<double, double, double> f)
        {
            Px a = Get(src1), b = Get(src2), d = Get(dst);
            Fits(a, b);
            Fits(a, d);
            double[] r = new double[d.V.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = f(a.V[Index(i, d, a)], b.V[Index(i, d, b)]);
            Put(d, r, mask);
        }

        /// <summary>f(value, channel) for each value of src.</summary>
        private static void One(IntPtr src, IntPtr dst, IntPtr mask, Func<double, int, double> f)
        {
            Px a = Get(src), d = Get(dst);
            Fits(a, d);
            double[] r = new double[d.V.Length];
            for (int i = 0; i < r.Length; i++)
                r[i] = f(a.V[Index(i, d, a)], i % d.Channels);
            Put(d, r, mask);
        }

        /// <summary>The index in src of value i of dst (a one-channel source serves every channel).</summary>
        private static int Index(int i, Px d, Px src)
        {
            return i / d.Channels * src.Channels + i % d.Channels % src.Channels;
        }

        private static void Bitwise(IntPtr src1, IntPtr src2, IntPtr dst, IntPtr mask, Func<long, long, long> f)
        {
            TypeCode t = Get(src1).Depth;
            Two(src1, src2, dst, mask, (a, b) => FromBits(f(Bits(a, t), Bits(b, t)), t));
        }

        private static void BitwiseS(IntPtr src, MCvScalar value, IntPtr dst, IntPtr mask, Func<long, long, long> f)
        {
            TypeCode t = Get(src).Depth;
            One(src, dst, mask, (a, c) => FromBits(f(Bits(a, t), Bits(value[c], t)), t));
        }

        /// <summary>The bits of a value as the depth stores it (integers rounded and saturated).</summary>
        private static long Bits(double v, TypeCode depth)
        {
            switch (depth)
            {
                case TypeCode.Byte: return (long)Math.Max(0, Math.Min(255, Math.Round(v)));
                case TypeCode.SByte: return (long)Math.Max(-128, Math.Min(127, Math.Round(v)));
                case TypeCode.Single: return BitConverter.ToInt32(BitConverter.GetBytes((float)v), 0);
                default: return BitConverter.DoubleToInt64Bits(v);
            }
        }

        private static double FromBits(long bits, TypeCode depth)
        {
            switch (depth)
            {
                case TypeCode.Byte: return bits & 0xFF;
                case TypeCode.SByte: return (sbyte)bits;
                case TypeCode.Single: return BitConverter.ToSingle(BitConverter.GetBytes((int)bits), 0);
                default: return BitConverter.Int64BitsToDouble(bits);
            }
        }

        private static double Compare(double a, double b, CMP_TYPE op)
        {
            bool r;
            switch (op)
            {
                case CMP_TYPE.CV_CMP_EQ: r = a == b; break;
                case CMP_TYPE.CV_CMP_GT: r = a > b; break;
                case CMP_TYPE.CV_CMP_GE: r = a >= b; break;
                case CMP_TYPE.CV_CMP_LT: r = a < b; break;
                case CMP_TYPE.CV_CMP_LE: r = a <= b; break;
                default: r = a != b; break;
            }
            return r ? 255 : 0;
        }

        /// <summary>Index outside 0..n-1 mirrored without repeating the edge (dcb|abcd|cba).</summary>
        private static int Border(int i, int n)
        {
            if (n == 1) return 0;
            while (i < 0 || i >= n)
                i = i < 0 ? -i : 2 * n - 2 - i;
            return i;
        }

        /// <summary>For each output index along one axis: the source indices and their weights.</summary>
        private sealed class Taps
        {
            public int[] I;
            public double[] W;
        }

        private static void Separable(Px s, Px d, Taps[] rows, Taps[] cols)
        {
            d.Image.Write(Filtered(s, rows, cols, d.Rows, d.Cols));
        }

        private static double[] Filtered(Px s, Taps[] rows, Taps[] cols, int dRows, int dCols)
        {
            int ch = s.Channels;
            double[] tmp = new double[s.Rows * dCols * ch], r = new double[dRows * dCols * ch];
            for (int y = 0; y < s.Rows; y++)
                for (int x = 0; x < dCols; x++)
                    for (int k = 0; k < cols[x].I.Length; k++)
                        for (int c = 0; c < ch; c++)
                            tmp[(y * dCols + x) * ch + c] += cols[x].W[k] * s.At(y, cols[x].I[k], c);
            for (int y = 0; y < dRows; y++)
                for (int k = 0; k < rows[y].I.Length; k++)
                    for (int x = 0; x < dCols; x++)
                        for (int c = 0; c < ch; c++)
                            r[(y * dCols + x) * ch + c] += rows[y].W[k] * tmp[(rows[y].I[k] * dCols + x) * ch + c];
            return r;
        }

        /// <summary>Correlation with kernel k centred on each index, mirrored at the borders.</summary>
        private static Taps[] Kernel(int n, double[] k)
        {
            Taps[] t = new Taps[n];
            for (int i = 0; i < n; i++)
            {
                t[i] = new Taps { I = new int[k.Length], W = k };
                for (int j = 0; j < k.Length; j++) t[i].I[j] = Border(i + j - k.Length / 2, n);
            }
            return t;
        }

        private static double[] Box(int size, double weight)
        {
            double[] k = new double[size];
            for (int i = 0; i < size; i++) k[i] = weight;
            return k;
        }

        /// <summary>Normalised Gaussian of the given size; sigma 0 or less is taken from the size.</summary>
        private static double[] Gauss(int size, double sigma)
        {
            if (sigma <= 0) sigma = 0.3 * ((size - 1) * 0.5 - 1) + 0.8;
            double[] k = new double[size];
            double sum = 0;
            for (int i = 0; i < size; i++) sum += k[i] = Math.Exp(-Math.Pow(i - (size - 1) / 2.0, 2) / (2 * sigma * sigma));
            for (int i = 0; i < size; i++) k[i] /= sum;
            return k;
        }

        /// <summary>Sobel kernel: binomial smoothing of the aperture, differenced order times.</summary>
        private static double[] Derivative(int order, int aperture)
        {
            if (aperture == 1) aperture = order > 0 ? 3 : 1;
            double[] k = { 1 };
            for (int i = 0; i < aperture - 1; i++)
            {
                double[] n = new double[k.Length + 1];
                for (int j = 0; j < k.Length; j++)
                {
                    n[j] += i < order ? -k[j] : k[j];
                    n[j + 1] += k[j];
                }
                k = n;
            }
            return k;
        }

        /// <summary>Taps of a resize from sn to dn along one axis.</summary>
        private static Taps[] Scale(int dn, int sn, INTER method)
        {
            double f = (double)sn / dn;
            Taps[] t = new Taps[dn];
            for (int i = 0; i < dn; i++)
            {
                double p = (i + 0.5) * f - 0.5;
                int b = (int)Math.Floor(p);
                double a = p - b;
                switch (method)
                {
                    case INTER.CV_INTER_NN:
                        t[i] = new Taps { I = new[] { Math.Min((int)Math.Floor(i * f), sn - 1) }, W = new[] { 1.0 } };
                        break;
                    case INTER.CV_INTER_LINEAR:
                        t[i] = new Taps { I = new[] { Clamp(b, sn), Clamp(b + 1, sn) }, W = new[] { 1 - a, a } };
                        break;
                    case INTER.CV_INTER_CUBIC:
                        t[i] = new Taps { I = new int[4], W = new double[4] };
                        for (int j = 0; j < 4; j++)
                        {
                            double x = Math.Abs(j - 1 - a);
                            t[i].I[j] = Clamp(b - 1 + j, sn);
                            t[i].W[j] = x <= 1 ? (1.25 * x - 2.25) * x * x + 1 : x < 2 ? ((-0.75 * x + 3.75) * x - 6) * x + 3 : 0;
                        }
                        break;
                    default:
                        // Area: each source pixel weighted by its overlap with [i*f, (i+1)*f).
                        List<int> idx = new List<int>();
                        List<double> w = new List<double>();
                        for (int j = (int)Math.Floor(i * f); j < Math.Min(sn, (i + 1) * f); j++)
                        {
                            idx.Add(j);
                            w.Add((Math.Min(j + 1, (i + 1) * f) - Math.Max(j, i * f)) / f);
                        }
                        t[i] = new Taps { I = idx.ToArray(), W = w.ToArray() };
                        break;
                }
            }
            return t;
        }

        private static int Clamp(int i, int n)
        {
            return i < 0 ? 0 : i >= n ? n - 1 : i;
        }

        /// <summary>
        /// Taps of the 5-tap (1 4 6 4 1)/16 pyramid filter: down takes every second filtered
        /// index; up filters the twice as long axis with zeros between, weights doubled.
        /// </summary>
        private static Taps[] Pyramid(int dn, int sn, bool up)
        {
            double[] k = { 1 / 16.0, 4 / 16.0, 6 / 16.0, 4 / 16.0, 1 / 16.0 };
            Taps[] t = new Taps[dn];
            for (int i = 0; i < dn; i++)
            {
                List<int> idx = new List<int>();
                List<double> w = new List<double>();
                for (int j = 0; j < 5; j++)
                {
                    if (!up)
                    {
                        idx.Add(Border(2 * i + j - 2, sn));
                        w.Add(k[j]);
                    }
                    else
                    {
                        int u = Border(i + j - 2, 2 * sn);
                        if (u % 2 != 0) continue;
                        idx.Add(u / 2);
                        w.Add(2 * k[j]);
                    }
                }
                t[i] = new Taps { I = idx.ToArray(), W = w.ToArray() };
            }
            return t;
        }

        /// <summary>The values of a (2r+1)-square window, mirrored at the borders.</summary>
        private static List<double> Window(Px s, int y, int x, int c, int r)
        {
            List<double> v = new List<double>();
            for (int i = -r; i <= r; i++)
                for (int j = -r; j <= r; j++)
                    v.Add(s.At(Border(y + i, s.Rows), Border(x + j, s.Cols), c));
            return v;
        }

        private static void Morphology(IntPtr src, IntPtr dst, int iterations, Func<double, double, double> pick)
        {
            Px s = Get(src), d = Get(dst);
            Fits(s, d);
            for (int n = 0; n < iterations; n++)
            {
                Px cur = s;
                double[] r = new double[s.V.Length];
                for (int y = 0; y < s.Rows; y++)
                    for (int x = 0; x < s.Cols; x++)
                        for (int c = 0; c < s.Channels; c++)
                        {
                            double v = cur.At(y, x, c);
                            for (int i = Math.Max(0, y - 1); i <= Math.Min(s.Rows - 1, y + 1); i++)
                                for (int j = Math.Max(0, x - 1); j <= Math.Min(s.Cols - 1, x + 1); j++)
                                    v = pick(v, cur.At(i, j, c));
                            r[(y * s.Cols + x) * s.Channels + c] = v;
                        }
                s = new Px { Image = s.Image, Rows = s.Rows, Cols = s.Cols, Channels = s.Channels, Depth = s.Depth, V = r };
            }
            d.Image.Write(s.V);
        }
        #endregion
    }
}
