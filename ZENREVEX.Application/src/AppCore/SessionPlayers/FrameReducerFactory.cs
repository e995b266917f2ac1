/*
 * Produces a check that is run once per call for a session. For timed recordings it throws
 * StopSessionException once the recorded frames span the configured TimedPeriod in seconds; for
 * any other setting it does nothing.
 */
using System;
using BrisaVo.Core;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Settings;
using ZENREVEX.Application.AppCore.Exceptions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    internal class FrameReducerFactory
    {
        private readonly TimeSpan _interval = new TimeSpan(0, 0, 0, 0, 500);

        public Action Create(ISession session)
        {
            var settings = session.Device.GetPlayerSettings();
            if (settings != null && settings.RecordType == RecordType.Timed)
            {
                return timeoutReducer(settings, session);
            }
            return () => { }; 
        }

        private Action timeoutReducer(SessionPlayerSettings settings, ISession session)
        {
            var data = session.Data;
            // Starts at the default DateTime so the first call always checks; any later call
            // within 500 ms of the last check returns at once.
            var lastCheck = new DateTime();
            var timedPeriod = settings.TimedPeriod;
            return () =>
            {
                if (DateTime.Now - lastCheck < _interval)
                {
                    return;
                }
                lastCheck = DateTime.Now;
                if (data.FramesCount > 0)
                {
                    // For example, TimedPeriod 10 with frames from 0 s to 10.2 s throws, while a
                    // last frame at 9.8 s does not.
                    if (data.GetFrameInfo(data.FramesCount - 1).TimeStamp.Subtract(data.GetFrameInfo(0).TimeStamp).TotalSeconds >= timedPeriod)
                    {
                        throw new StopSessionException();
                    }
                }
            };
        } 
    }
}
