/*
 * Handles three palette commands for the player's current frame: fit the palette top to the
 * frame's maximum, fit it to the value span of the active drawn masks, or reset it to the device's
 * active range. Each handler gets the session from the player given to Init, changes the device's
 * active palette and dispatches PALETTE_CHANGED. Init must run before any command arrives, because
 * _player is read without a null check.
 */
using BrisaVo.SDK.Models;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.State;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public class AutoColorService
    {
        private ISessionPlayer _player;
        private readonly IDispatcher _dispatcher;

        public AutoColorService(IDispatcher dispatcher, ICommandSubscriber commander)
        {
            _dispatcher = dispatcher;
            commander.SubscribeCommand(Command.AUTO_COLOR, AutoColor);
            commander.SubscribeCommand(Command.AUTO_COLOR_ACTIVE_MASK, ActiveMaskAutoColor);
            commander.SubscribeCommand(Command.AUTO_COLOR_RESET, ResetColor);
        }

        public void Init(ISessionPlayer player)
        {
            _player = player; 
        }

        private void AutoColor(IAct act)
        {
            var session = _player.GetSession(); 
            var frame = session?.GetFrame();
            if (frame is null)
            {
                return;
            }
            var mask = session.Device.Settings.Cal?.ActiveMask;
         
            // The raw maximum inside the calibration mask is divided by the frame scale to give
            // display units; for example, raw 500 with scale 10 gives 50.
            var maxValue = (double)frame.GetMax(mask) / frame.Scale;
            var palette = getActivePalette(session);
            // The lower bound keeps the palette minimum unless the maximum falls below it, in
            // which case it drops to 0; a zero maximum uses the device range's upper bound
            // instead. With minimum 20 and maximum 50 the range becomes 20..50; with minimum 60 it
            // becomes 0..50.
            palette.setRange(maxValue < palette.MinValue ? 0 : palette.MinValue, maxValue.IsZero() ? getActiveRange(session).Upper : maxValue);
            _dispatcher.Dispatch(Act.PALETTE_CHANGED);
        }
        
        private void ActiveMaskAutoColor(IAct act)
        {
            var session = _player.GetSession();
            var frame = session?.GetFrame();
            if (frame is null)
            {
                return;
            }
 
            // The bounds start inverted so that the first active mask sets both of them.
            ushort minValue = ushort.MaxValue;
            ushort maxValue = 0;
            foreach (var mask in session.Data.Selections)
            {
                if (!mask.Active)
                {
                    continue;
                }
                var max = (ushort)frame.GetMax(mask);
                if (max > maxValue)
                {
                    maxValue = max;
                }
                var min = (ushort)frame.GetMin(mask);
                if (min < minValue)
                {
                    minValue = min;
                }
            }
            // Equal bounds, such as those from a single flat mask, leave the palette unchanged and
            // dispatch nothing.
            if (minValue == maxValue)
            {
                return;
            }
            var palette = getActivePalette(session);
            var lowRange = minValue / frame.Scale;
            var uperValue = maxValue / frame.Scale;
            // With no active masks the bounds stay 65535 and 0, so with a positive scale this test
            // fails and the range is kept, though PALETTE_CHANGED is still dispatched.
            if (lowRange <= uperValue)
            {
                palette.setRange(lowRange, uperValue);
            } 
            _dispatcher.Dispatch(Act.PALETTE_CHANGED);
        }
        
        private void ResetColor(IAct act)
        {
            var session = _player.GetSession();
            var frame = session?.GetFrame();
            if (frame is null)
            {
                return;
            }
            var palette = getActivePalette(session);
            var range = getActiveRange(session);
            palette.setRange(range.Lower, range.Upper);
            _dispatcher.Dispatch(Act.PALETTE_CHANGED);
        }

        private ThresholdRange getActiveRange(ISession session)
        {
            return session.Device?.GetActiveRange(); 
        }

        private ColorPalette getActivePalette(ISession session)
        {
            return session.Device?.GetActivePalette();
        }
    }
}
