/*
 * Fills each mask slice's Weight from its TotalPressures, using a WeightCalculator built from the
 * device settings.
 */
using BrisaVo.App.Calculators;
using BrisaVo.App.Devices;
using BrisaVo.SDK.Devices;

namespace ZENREVEX.Application.AppCore.Formula
{
    internal class WeightFormula : IFormula
    {
        private readonly WeightCalculator _weightCalculator;

        public WeightFormula(IMexDevice device)
        {
            _weightCalculator = new WeightCalculator(device.Settings);
        }

        public void Calc(FormulaCalcTarget target)
        {
            var slices = target.FormulaFrame.Slices;
            for (var i = 0; i < slices.Length; i++)
            {
                // Assigning through slices[i] updates the struct inside the array; copying it to a
                // local first would lose the change.
                slices[i].Weight = _weightCalculator.Calc(slices[i].TotalPressures);
            }
        }
    }
}
