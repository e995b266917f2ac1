// Stand-in for the device maker's SDK: where the app gets the SDK's services.
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools.Csv;

namespace BrisaVo.SDK.Api
{
    public static class SdkServiceLocator
    {
        private static readonly IBinarySerializer _serializer = new BinarySerializer();

        public static ICsvParser CsvParser()
        {
            return new CsvParser();
        }

        public static FrameCsvSerializerFactory FrameCsvSerializerFactory()
        {
            return new FrameCsvSerializerFactory();
        }

        public static IBinarySerializer Serializer()
        {
            return _serializer;
        }

        public static DevicePortFinderFactory DevicePortFinderFactory()
        {
            return new DevicePortFinderFactory();
        }

        public static MxdFileLoader MxdFileLoader()
        {
            return new MxdFileLoader(_serializer);
        }
    }
}
