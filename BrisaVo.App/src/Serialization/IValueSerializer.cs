/*
 * Turns one property value into text and back.
 */
namespace BrisaVo.App.Serialization
{
    public interface IValueSerializer
    {
        string Serialize(object value);
        object Deserialize(string valueStr);
    }
}
