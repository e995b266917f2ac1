/*
 * Player display defaults: raw values range from 0 to 1000 and calibrated values from 0 to 100,
 * each with a linear palette over its range. Calibrated display is on, recording is by frame, a
 * timed recording lasts 10 seconds and replay runs forward.
 */
using BrisaVo.App.Visualization;
using BrisaVo.Core;

namespace BrisaVo.App.Settings
{
    public class SessionPlayerSettings
    {
        public SessionPlayerSettings()
        {
            RangeRaw = new ThresholdRange(0, 1000);
            RangeCal = new ThresholdRange(0, 100);
            PaletteRaw = new LinearPalette(RangeRaw.Lower, RangeRaw.Upper);
            PaletteCal = new LinearPalette(RangeCal.Lower, RangeCal.Upper);
        }

        /// <summary>
        /// It has no setter, so it is always true.
        /// </summary>
        public bool ShowCalibrated { get; } = true;
        public ThresholdRange RangeRaw { get; }
        public ThresholdRange RangeCal { get; }
        public ColorPalette PaletteRaw { get; }
        public ColorPalette PaletteCal { get; }
        public RecordType RecordType { get; set; } = RecordType.Frame;

        /// <summary>
        /// Length of a timed recording, in seconds.
        /// </summary>
        public double TimedPeriod { get; set; } = 10;

        public bool ReplayForward { get; set; } = true;
    }
}
