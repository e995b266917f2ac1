/*
 * Writes a bool with ToString as "True" or "False"; bool.Parse reads either case back and throws
 * on any other text.
 */
namespace BrisaVo.App.Serialization
{
    internal class BoolValueSerializer : IValueSerializer
    {
        public string Serialize(object value)
        {
            return value.ToString();
        }

        public object Deserialize(string valueStr)
        {
            return bool.Parse(valueStr);
        }
    }
}
