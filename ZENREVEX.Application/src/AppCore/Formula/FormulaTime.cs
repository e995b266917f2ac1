/*
 * Two formulas that each fill one field of the formula frame from the frame being calculated. One
 * stores a calibration frame's Psi as the session time; the other stores the centre of gravity
 * computed over the first mask.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    class CalibrationTimeFormula : IFormula
    {
        public const double TIME_SCALE = 1000; //converts seconds to milliseconds. not necessary for now

        public void Calc(FormulaCalcTarget target)
        {
            target.FormulaFrame.SessionTime = CalcChartTime(target.Frame);
        }

        private double CalcChartTime(IDataFrame frame)
        {
            // Any frame that is not a CalibrationFrame makes this cast throw.
            return ((CalibrationFrame)frame).Psi;
        }
    }

    class CogFormula: IFormula
    {
        private readonly BrisaVo.App.Formulas.CogCalculator _calculator;
        private readonly BrisaVo.App.Masks.DrawnMask _mask;

        public CogFormula(System.Collections.Generic.IList<BrisaVo.App.Masks.DrawnMask> masks)
        {
            // Only the first mask is used; a session without masks has no centre of gravity.
            _mask = masks.Count > 0 ? masks[0] : null;
            _calculator = new BrisaVo.App.Formulas.CogCalculator();
        }

        public void Calc(FormulaCalcTarget target)
        {
            if (_mask == null) { return; }
            target.FormulaFrame.Cog = _calculator.Calc(target.Frame, _mask, 1);
        }
    }
}
