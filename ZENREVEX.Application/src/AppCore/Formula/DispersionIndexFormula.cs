/*
 * Expresses each mask slice's total pressure as a whole-number percentage of the first slice's
 * total, reading TotalPressures, so those totals must be set before it runs.
 */
using System;
using BrisaVo.App.Extensions;
using ZENREVEX.Application.AppCore.Formula;

namespace ZENREVEX.Application.AppCore.Formula
{
    class DispersionIndexFormula : IFormula
    {
        public void Calc( FormulaCalcTarget target)
        {
            FormulaMaskSlice[] slices = target.FormulaFrame.Slices;
            if (slices.Length == 0) { return; }

            slices[0].DispersionIndex = 100;

            double totalFirstSlice = slices[0].TotalPressures;

            for (int i = 1; i < slices.Length; i++)
            {
                // Example: a first-slice total of 200 and a slice total of 50 give 25; when the
                // first total is zero, every other slice gets 0.
                slices[i].DispersionIndex = Calc(slices[i].TotalPressures, totalFirstSlice);
            }
        }

        private int Calc(double pressure, double fullPressure)
        {
            if (fullPressure.IsZero()) { return 0; }
            // Convert.ToInt32 rounds half to even, so 12.5 becomes 12.
            return Convert.ToInt32(pressure / fullPressure * 100.0);
        }
    }
}
