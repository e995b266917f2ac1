/*
 * Double-valued range with no emptiness flag, so Empty is simply 0-0. IsBetween includes both ends
 * through the comparison extensions, and GetDifference is negative when To is below From.
 */
using System.Linq;
using BrisaVo.App.Extensions;

namespace BrisaVo.App.Models
{
    public struct RangeD
    {
        public RangeD(double from, double to)
        {
            From = from;
            To = to;
        }

        public double From { get; set; }
        public double To { get; set; }

        public static RangeD Empty => default(RangeD);

        public double GetDifference()
        {
            return To - From;
        }

        public override string ToString()
        {
            return $"{From}-{To}";
        }

        public bool IsBetween(double value)
        {
            return From.IsEqualOrLess(value) && To.IsEqualOrBigger(value);
        }
    }
}
