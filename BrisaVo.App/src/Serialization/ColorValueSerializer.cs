using System.Drawing;
using System.Globalization;

namespace BrisaVo.App.Serialization
{
    /// <summary>
    /// A named colour is written by its name, any other as its ARGB value.
    /// </summary>
    internal class ColorValueSerializer : IValueSerializer
    {
        public string Serialize(object value)
        {
            var color = (Color)value;
            return color.IsNamedColor ? color.Name : color.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        public object Deserialize(string valueStr)
        {
            return int.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture, out var argb)
                ? Color.FromArgb(argb)
                : Color.FromName(valueStr);
        }
    }
}
