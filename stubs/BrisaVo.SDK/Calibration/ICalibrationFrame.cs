// Stand-in for the device maker's SDK: a frame kept in a sensor calibration.
using System;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    public interface ICalibrationFrame : IDataFrame, ICloneable
    {
        CalibrationFrameType Type { get; }
        /// <summary>
        /// The pressure the frame was read under.
        /// </summary>
        double Psi { get; }
    }
}
