// Stand-in for the device maker's SDK: a class the binary serializer writes. It also carries
// [SerializationGuid] and a constructor (public or not) taking MxSerializationInfo, which rebuilds it.
namespace BrisaVo.SDK.Serialization
{
    public interface IMxSerializable
    {
        void GetObjectData(MxSerializationInfo info);
    }
}
