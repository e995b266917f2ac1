/*
 * Lets callers get a session's calibration component directly by forwarding to
 * GetCalibrationComponent on the session's Device.
 */
using BrisaVo.App.Calibration;
using BrisaVo.App.Extensions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Exceptions
{
    public static class SessionExtension
    {
        public static ICalibrationComponent GetCalibrationComponent(this ISession session)
        {
            return session.Device.GetCalibrationComponent();
        }
    }
}
