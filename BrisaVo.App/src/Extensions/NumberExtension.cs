/*
 * Tolerant comparisons for doubles, and rounding to ushort.
 */
using System;

namespace BrisaVo.App.Extensions
{
    public static class NumberExtension
    {
        /// <summary>
        /// This is an absolute tolerance: 0.1 + 0.2 - 0.3 is about 5.6e-17, which is under it, so
        /// that result counts as zero.
        /// </summary>
        private const double EPSILON = 1e-9;

        public static bool IsZero(this double v)
        {
            return Math.Abs(v) < EPSILON;
        }

        public static bool IsEqualOrLess(this double a, double b)
        {
            return a < b || (a - b).IsZero();
        }

        public static bool IsEqualOrBigger(this double a, double b)
        {
            return a > b || (a - b).IsZero();
        }

        /// <summary>
        /// Math.Round sends halves to the even neighbour, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static ushort ToUShort(this double v)
        {
            return (ushort)Math.Round(v);
        }
    }
}
