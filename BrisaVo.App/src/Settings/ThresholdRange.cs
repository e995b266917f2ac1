/*
 * Fixed lower and upper bounds; the constructor does not check their order.
 */
namespace BrisaVo.App.Settings
{
    public class ThresholdRange
    {
        public ThresholdRange(double lower, double upper)
        {
            Lower = lower;
            Upper = upper;
        }

        public double Lower { get; }
        public double Upper { get; }
    }
}
