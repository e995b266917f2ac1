/*
 * Stores each frame's time in seconds since the first frame this formula instance received.
 */
using System;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    class SessionTimeFormula : IFormula
    {
        DateTime? _firstFrameTime = null;

        public void Calc(FormulaCalcTarget target)
        {
            target.FormulaFrame.SessionTime = CalcChartTime(target.Frame);
        }

        private double CalcChartTime(IDataFrame frame)
        {
            // The first call fixes the origin, so a frame 1.5 s later gets 1.5.
            if(_firstFrameTime == null) { _firstFrameTime = frame.TimeStamp; }
            return frame.TimeStamp.Subtract(_firstFrameTime.Value).TotalSeconds;
        }
    }
}
