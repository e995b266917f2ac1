/*
 * Base for palettes that map a value range onto colours, from white for low values to red for high
 * ones. setRange stores the new bounds and calls init so the subclass can rebuild. The
 * serialization constructor only restores min and max, defaulting to 0 and 100.
 */
using System.Drawing;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Visualization
{
    /// <summary>
    /// A value range mapped onto a fixed internal scale of STEPS steps: _sMaxValue is always STEPS
    /// and Scale is the number of steps per user unit, so small ranges keep their resolution.
    /// </summary>
    public abstract class ColorPalette : IMxSerializable
    {
        private const int STEPS = 100;

        protected double _minValue;
        protected double _maxValue;

        /// <summary>
        /// Eleven colours, ordered from white through blues, greens and yellows to red.
        /// </summary>
        protected int[] colors =
        {
            Color.White.ToArgb(),
            Color.LightSkyBlue.ToArgb(),
            Color.DeepSkyBlue.ToArgb(),
            Color.Blue.ToArgb(),
            Color.Cyan.ToArgb(),
            Color.Lime.ToArgb(),
            Color.GreenYellow.ToArgb(),
            Color.Yellow.ToArgb(),
            Color.Orange.ToArgb(),
            Color.OrangeRed.ToArgb(),
            Color.Red.ToArgb()
        };

        protected ColorPalette()
        {
        }

        protected ColorPalette(MxSerializationInfo info)
        {
            _minValue = info.Get("min", 0.0);
            _maxValue = info.Get("max", 100.0);
        }

        /// <summary>
        /// A max of 1000 gives 0.1 steps per unit and a max of 10 gives 10; a max of zero makes
        /// Scale infinite.
        /// </summary>
        protected double Scale => STEPS / _maxValue;

        /// <summary>
        /// The result is truncated: a min of 55 with a max of 1000 gives 5.5, stored as 5.
        /// </summary>
        protected int _sMinValue => (int)(_minValue * Scale);

        protected int _sMaxValue => STEPS;

        public double MinValue => _minValue;

        public double MaxValue => _maxValue;

        public void setRange(double min, double max)
        {
            _minValue = min;
            _maxValue = max;
            init();
        }

        protected virtual Color getAuxiliaryColor()
        {
            return Color.Black;
        }

        protected abstract void init();

        public abstract int getArgbColor(double val);

        public abstract ColorPalette GetCopy();

        public abstract ColorPalette GetCopy(double scaleFactor);

        /// <summary>
        /// Overrides can add their own values next to min and max.
        /// </summary>
        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("min", _minValue);
            info.AddValue("max", _maxValue);
        }
    }
}
