// Stand-in for the device maker's SDK: writes an object to a stream and reads one back.
using System.IO;

namespace BrisaVo.SDK.Api
{
    public interface IBinarySerializer
    {
        void Serialize(Stream stream, object graph);

        /// <summary>
        /// Reads exactly one object and leaves the stream open just after it.
        /// </summary>
        object Deserialize(Stream stream);
    }
}
