/*
 * Stores a value as its ToString text and reads the text back unchanged; a null value throws
 * NullReferenceException.
 */
namespace BrisaVo.App.Serialization
{
    internal class StringValueSerializer : IValueSerializer
    {
        public string Serialize(object value)
        {
            return value.ToString();
        }

        public object Deserialize(string valueStr)
        {
            return valueStr;
        }
    }
}
