using BrisaVo.App.Devices;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.App.Calibration
{
    public static class CalibrationComponentFactory
    {
        public static ICalibrationComponent Create(IMexDevice device)
        {
            return new CalibrationComponent(device.Settings.Cal);
        }

        private class CalibrationComponent : ICalibrationComponent
        {
            public CalibrationComponent(ISensorCalibration calibration)
            {
                Calibration = calibration;
            }

            public ISensorCalibration Calibration { get; }
        }
    }
}
