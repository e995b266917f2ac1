/*
 * Per-mask values for one frame. GetAveragePressure is TotalPressures / NonZeroCount, for example
 * 30 / 4 = 7.5, and it is 0 when the count is zero.
 */
namespace ZENREVEX.Application.AppCore.Formula
{
    public struct FormulaMaskSlice
    {
        public double TotalPressures;
        public int NonZeroCount;
        public int Max { get; set; }
        public double Weight;
        public double DispersionIndex;
        public double GetAveragePressure()
        {
            return NonZeroCount > 0 ? TotalPressures / NonZeroCount : 0;
        }
    }
}
