// Stand-in for the device maker's SDK: loads a device from an .mxd file (one device written with the
// binary serializer), from the file or its bytes. A SensorDevice learns its FileName: the full path of
// a loaded file, or, for bytes, the name given (without its extension unless it is a rooted path).
using System.IO;
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Devices
{
    public class MxdFileLoader
    {
        private readonly IBinarySerializer _serializer;

        public MxdFileLoader(IBinarySerializer serializer)
        {
            _serializer = serializer;
        }

        public T Load<T>(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                return load<T>(stream, Path.GetFullPath(fileName));
            }
        }

        public T Load<T>(byte[] data, string fileName)
        {
            using (var stream = new MemoryStream(data))
            {
                return load<T>(stream, fileName);
            }
        }

        private T load<T>(Stream stream, string fileName)
        {
            var device = _serializer.Deserialize(stream);
            if (device is SensorDevice sensorDevice)
            {
                sensorDevice.FileName = Path.IsPathRooted(fileName)
                    ? fileName
                    : Path.GetFileNameWithoutExtension(fileName);
            }
            return (T)device;
        }
    }
}
