/*
 * Contract for calibration components; it declares no members, so any class satisfies it.
 */
namespace BrisaVo.App.Calibration
{
    public interface ICalibrationComponent
    {
    }
}
