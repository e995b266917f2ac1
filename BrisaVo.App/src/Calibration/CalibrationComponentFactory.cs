/*
 * Builds a calibration component for a device; the returned object has no members and does not use
 * the device.
 */
using BrisaVo.App.Devices;

namespace BrisaVo.App.Calibration
{
    public static class CalibrationComponentFactory
    {
        public static ICalibrationComponent Create(IMexDevice device)
        {
            return new CalibrationComponent();
        }

        private class CalibrationComponent : ICalibrationComponent
        {
        }
    }
}
