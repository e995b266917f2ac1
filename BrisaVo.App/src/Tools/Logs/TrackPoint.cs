/*
 * Timing probe that counts Start calls, sums the time between matching Start and Stop calls, and
 * remembers the longest single interval.
 */
using System.Diagnostics;

namespace BrisaVo.App.Tools.Logs
{
    public class TrackPoint
    {
        public int Count { get; private set; }

        private long _lastTicks;
        private long _max;
        /// <summary>
        /// Runs only between Start and Stop, so Elapsed is the sum of all measured intervals.
        /// </summary>
        private Stopwatch _stopwatch = new Stopwatch();

        public void Start()
        {
            Count++;
            _stopwatch.Start();
        }

        public void Stop()
        {
            _stopwatch.Stop();
            // ElapsedTicks is cumulative, so subtracting the previous total gives the length of
            // the interval just ended.
            var dif = _stopwatch.ElapsedTicks - _lastTicks;
            if (dif > _max)
                _max = dif;
            _lastTicks = _stopwatch.ElapsedTicks;
        }

        public double GetCountPerSecond()
        {
            var totalSeconds = _stopwatch.Elapsed.TotalSeconds;
            // Three intervals of 2 ms, 5 ms and 1 ms give 3 / 0.008 = 375 per second.
            return Count / totalSeconds;
        }

        public string GetFullReport()
        {
            var maxTime = System.TimeSpan.FromTicks(_max).TotalSeconds;
            return $"Count={Count:#,###,###,##0} Elapsed={_stopwatch.Elapsed.TotalSeconds:#0.0000}s PerSecond={GetCountPerSecond():#0.00} Max={maxTime:#0.0000}";
        }

        public void Reset()
        {
            Count = 0;
            _lastTicks = 0;
            _max = 0;
            _stopwatch.Reset();
        }
    }
}
