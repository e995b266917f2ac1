using BrisaVo.App.Devices;
using BrisaVo.SDK.Devices;

namespace BrisaVo.App.Calculators
{
    public class WeightCalculator
    {
        private readonly double _senselArea;

        public WeightCalculator(DeviceSettings settings)
        {
            _senselArea = (settings as MexSettings)?.SenselArea ?? 1;
        }

        /// <summary>
        /// Total pressure in psi summed over the sensels, times one sensel's area, in pounds.
        /// </summary>
        public double Calc(double totalPressure)
        {
            return totalPressure * _senselArea;
        }
    }
}
