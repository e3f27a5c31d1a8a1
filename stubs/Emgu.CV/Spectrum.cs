// Stands in for Emgu CV's Fourier and cosine transforms (Emgu CV is not served here), in managed
// code on one plane of rows x cols values.
using System;

namespace Emgu.CV
{
    internal static class Spectrum
    {
        /// <summary>
        /// Forward: each row's spectrum packed (re0, re1, im1, re2, im2, ... [, re n/2]), then the
        /// packed real columns (the first, and the last for an even width) the same way down the
        /// column, the other column pairs as complex columns. Inverse undoes it in reverse order.
        /// </summary>
        internal static double[] Dft(double[] a, int rows, int cols, bool inverse, bool scale)
        {
            double[] m = (double[])a.Clone();
            if (!inverse)
            {
                for (int y = 0; y < rows; y++)
                    Pack(m, y * cols, 1, cols);
                Columns(m, rows, cols, false);
            }
            else
            {
                Columns(m, rows, cols, true);
                for (int y = 0; y < rows; y++)
                    Unpack(m, y * cols, 1, cols);
            }
            if (scale)
                for (int i = 0; i < m.Length; i++) m[i] /= rows * cols;
            return m;
        }

        private static void Columns(double[] m, int rows, int cols, bool inverse)
        {
            for (int x = 0; x < cols; x++)
            {
                bool real = x == 0 || (cols % 2 == 0 && x == cols - 1);
                if (real)
                {
                    if (inverse) Unpack(m, x, cols, rows); else Pack(m, x, cols, rows);
                    continue;
                }
                double[] re = new double[rows], im = new double[rows];
                for (int y = 0; y < rows; y++) { re[y] = m[y * cols + x]; im[y] = m[y * cols + x + 1]; }
                Transform(re, im, inverse);
                for (int y = 0; y < rows; y++) { m[y * cols + x] = re[y]; m[y * cols + x + 1] = im[y]; }
                x++;
            }
        }

        /// <summary>Replaces n real values (start, step) by their packed spectrum.</summary>
        private static void Pack(double[] m, int start, int step, int n)
        {
            double[] re = new double[n], im = new double[n];
            for (int i = 0; i < n; i++) re[i] = m[start + i * step];
            Transform(re, im, false);
            m[start] = re[0];
            for (int k = 1; 2 * k - 1 < n; k++)
            {
                m[start + (2 * k - 1) * step] = re[k];
                if (2 * k < n) m[start + 2 * k * step] = im[k];
            }
        }

        /// <summary>Replaces a packed spectrum (start, step, n values) by the real values it stands for.</summary>
        private static void Unpack(double[] m, int start, int step, int n)
        {
            double[] re = new double[n], im = new double[n];
            re[0] = m[start];
            for (int k = 1; 2 * k - 1 < n; k++)
            {
                re[k] = m[start + (2 * k - 1) * step];
                im[k] = 2 * k < n ? m[start + 2 * k * step] : 0;
                re[n - k] = re[k];
                im[n - k] = -im[k];
            }
            Transform(re, im, true);
            for (int i = 0; i < n; i++) m[start + i * step] = re[i];
        }

        /// <summary>Complex discrete Fourier transform in place, unscaled either way.</summary>
        private static void Transform(double[] re, double[] im, bool inverse)
        {
            int n = re.Length;
            double[] cos = new double[n], sin = new double[n], r = new double[n], s = new double[n];
            for (int i = 0; i < n; i++)
            {
                cos[i] = Math.Cos(2 * Math.PI * i / n);
                sin[i] = (inverse ? 1 : -1) * Math.Sin(2 * Math.PI * i / n);
            }
            for (int k = 0; k < n; k++)
                for (int j = 0; j < n; j++)
                {
                    int t = (int)((long)k * j % n);
                    r[k] += re[j] * cos[t] - im[j] * sin[t];
                    s[k] += re[j] * sin[t] + im[j] * cos[t];
                }
            Array.Copy(r, re, n);
            Array.Copy(s, im, n);
        }

        /// <summary>Orthonormal 2-D DCT-II (rows, then columns), or its inverse.</summary>
        internal static double[] Dct(double[] a, int rows, int cols, bool inverse)
        {
            double[] m = (double[])a.Clone();
            for (int y = 0; y < rows; y++) Cosine(m, y * cols, 1, cols, inverse);
            for (int x = 0; x < cols; x++) Cosine(m, x, cols, rows, inverse);
            return m;
        }

        private static void Cosine(double[] m, int start, int step, int n, bool inverse)
        {
            double[] v = new double[n], r = new double[n];
            for (int i = 0; i < n; i++) v[i] = m[start + i * step];
            for (int k = 0; k < n; k++)
                for (int j = 0; j < n; j++)
                {
                    double w = (k == 0 ? Math.Sqrt(1.0 / n) : Math.Sqrt(2.0 / n)) * Math.Cos(Math.PI * (2 * j + 1) * k / (2.0 * n));
                    if (inverse) r[j] += w * v[k]; else r[k] += w * v[j];
                }
            for (int i = 0; i < n; i++) m[start + i * step] = r[i];
        }
    }
}
