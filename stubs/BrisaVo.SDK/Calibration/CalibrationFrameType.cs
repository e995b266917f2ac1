// Stand-in for the device maker's SDK: what a calibration frame holds.
namespace BrisaVo.SDK.Calibration
{
    public enum CalibrationFrameType
    {
        /// <summary>
        /// Raw values read under a known pressure (Psi).
        /// </summary>
        PressureData,
        /// <summary>
        /// Non-zero where the sensor is active.
        /// </summary>
        MaskData
    }
}
