namespace BrisaVo.App.Serialization
{
    public interface IJsonSerializer
    {
        byte[] ToBytes(object model);
        T Deserialize<T>(byte[] data);
    }
}
