using BrisaVo.SDK.Models;

namespace BrisaVo.App.Calculators
{
    public class TotalPressureCalculator
    {
        /// <summary>
        /// Over the sensels in the mask: total in display units (raw / Scale), the count of loaded
        /// sensels and the largest raw value.
        /// </summary>
        public void Calc(IDataFrame frame, FrameMask mask, out double total, out int nonZeroCount, out int max)
        {
            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            double sum = 0;
            nonZeroCount = 0;
            max = 0;
            for (var i = 0; i < array.Length; i++)
            {
                if (!maskArr[i])
                {
                    continue;
                }
                int value = array[i];
                sum += value;
                if (value > 0)
                {
                    nonZeroCount++;
                }
                if (value > max)
                {
                    max = value;
                }
            }
            total = sum / frame.Scale;
        }
    }
}
