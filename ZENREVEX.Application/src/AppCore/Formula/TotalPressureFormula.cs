/*
 * For each mask slice of the frame, runs the total pressure calculator over the mask with the same
 * index and stores its total, non-zero count and maximum in that slice.
 */
using System.Collections.Generic;
using BrisaVo.App.Calculators;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    class TotalPressureFormula : IFormula
    {
        private readonly IList<DrawnMask> _masks;
        private readonly TotalPressureCalculator _totalPressureCalculator;

        public TotalPressureFormula(IList<DrawnMask> masks)
        {
            _masks = masks;
            _totalPressureCalculator = new TotalPressureCalculator();
        }

        public void Calc(FormulaCalcTarget target)
        {
            FormulaMaskSlice[] slises = target.FormulaFrame.Slices;
            // Slice i uses mask i, so the mask list needs at least as many entries as there are
            // slices.
            for (int i = 0; i < slises.Length; i++)
            {
                _totalPressureCalculator.Calc(target.Frame, _masks[i], 
                    out double total, out int nonZeroCount, out int max);
                slises[i].TotalPressures = total;
                slises[i].NonZeroCount = nonZeroCount;
                slises[i].Max = max;
            }
        }
    }
}
