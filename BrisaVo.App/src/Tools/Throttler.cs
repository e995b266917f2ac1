/*
 * Collapses a burst of events into one delayed call of an action.
 */
using System.Threading;

namespace BrisaVo.App.Tools
{
    public class Throttler
    {
        private Timer _throttleTimer;
        private System.Action _action;
        private int _durationInMs;

        private Throttler()
        {

        }

        /// <summary>
        /// The only way to build one, since the constructor is private.
        /// </summary>
        public static Throttler Create(System.Action action, int durationInMs)
        {
            return new Throttler { _action = action, _durationInMs = durationInMs };
        }

        public void HandleEvent()
        {
            // While a timer is pending further events are ignored, so the action runs once per
            // durationInMs window.
            if (_throttleTimer == null)
            {
                _throttleTimer = new Timer(HandleTimer, null, _durationInMs, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            _throttleTimer?.Dispose();
            _throttleTimer = null;
        }

        private void HandleTimer(object obj)
        {
            // Clears the timer before the action runs, so an event raised during it arms a new
            // window.
            Stop();
            _action.Invoke();
        }
    }
}
