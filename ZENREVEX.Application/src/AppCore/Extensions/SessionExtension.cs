/*
 * Chooses which of a session's two data sets to show. Raw data is preferred only when
 * ShowCalibrated is explicitly false, and each choice falls back to the other set when it is null.
 */
using BrisaVo.App.Sessions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class SessionExtension
    {
        public static ISessionData GetVisibleData(this ISession session)
        {
            if (session == null)
            {
                return null;
            }

            var sessionDataRaw = session.DataRaw;
            var sessionData = session.Data;
            var device = session.Device;
            // A null anywhere in this chain makes the comparison false, so missing settings prefer
            // the calibrated Data.
            if (device?.SettingsPack?.PlayerSettings?.ShowCalibrated == false)
            {
                return sessionDataRaw ?? sessionData;
            }

            return sessionData ?? sessionDataRaw;
        }
    }
}
