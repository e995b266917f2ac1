// Stand-in for the device maker's SDK: a sensor's calibration: its masks and calibration frames.
using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    public interface ISensorCalibration
    {
        FrameMask ActiveMask { get; set; }
        FrameMask HealMask { get; set; }
        IList<ICalibrationFrame> Frames { get; }
    }
}
