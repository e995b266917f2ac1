// Stand-in for the device maker's SDK: makes frame CSV serializers for a delimiter.
namespace BrisaVo.SDK.Tools.Csv
{
    public class FrameCsvSerializerFactory
    {
        public IFrameCsvSerializer Create(char delimiter)
        {
            return new FrameCsvSerializer(delimiter);
        }
    }
}
