/*
 * Colour palette that precomputes one ARGB value per integer step of its internal scale, so
 * getArgbColor only clamps and indexes. Both constructors end in init, which fills the table from
 * calcArgbColor and stores the auxiliary colour in the last slot.
 */
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Visualization
{
    [SerializationGuid("64990239-1505-45ce-84AB-48866DEA6BC1")]
    [SerializationVersion(1)]
    internal class LinearPalette : ColorPalette
    {
        /// <summary>
        /// Indexed from _sMinValue to _sMaxValue, plus one extra slot at _sMaxValue + 1 for the
        /// auxiliary colour.
        /// </summary>
        protected int[] detailedColors = null;

        public LinearPalette() : this(0, 100) { }

        public LinearPalette(double minValue, double maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
            detailedColors = new int[_sMaxValue + 2];
            init();
        }

        protected LinearPalette(MxSerializationInfo info) : base(info)
        {
            init();
        }

        /// <summary>
        /// Вычисляет цвет на основе значения, с округлением
        /// </summary>
        protected virtual int calcArgbColor(double val)
        {
            if (val > _sMaxValue) val = _sMaxValue;
            // Maps val onto ten bands and rounds up; with a 0 to 100 scale, 35 gives x = 3.5 and
            // picks colors[4], while the minimum lands on colors[0].
            double x = 10.0 * (val - _sMinValue) / (_sMaxValue - _sMinValue);
            return colors[(int)(x + 0.999)];
        }

        /// <summary>
        /// Возвращает цвет по значению
        /// </summary>
        public override int getArgbColor(double val)
        {
            // Values outside the user range clamp to the first or last scale entry; inside it, val
            // * Scale gives the table index.
            if (val < _minValue)
                return detailedColors[_sMinValue];
            else if (val > _maxValue)
                return detailedColors[_sMaxValue];
            else
                return detailedColors[(int)(val * Scale)];
        }

        protected override void init()
        {
            detailedColors = new int[_sMaxValue + 2];
            for (int i = _sMinValue; i <= _sMaxValue; i++)
                detailedColors[i] = calcArgbColor(i);
            detailedColors[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
        }

        public override ColorPalette GetCopy()
        {
            return new LinearPalette(MinValue, MaxValue);
        }

        public override ColorPalette GetCopy(double scaleFactor)
        {
            // A factor of 2 turns a 0 to 100 palette into 0 to 200.
            return new LinearPalette(MinValue * scaleFactor, MaxValue * scaleFactor);
        }
    }
}
