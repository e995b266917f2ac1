/*
 * JSON serialization contract; it declares no members.
 */
namespace BrisaVo.App.Serialization
{
    public interface IJsonSerializer
    {
    }
}
