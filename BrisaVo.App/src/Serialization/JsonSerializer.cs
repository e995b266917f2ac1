/*
 * Turns an object into UTF-8 JSON bytes with Json.NET's default settings and reverses the process,
 * so Deserialize expects bytes in that same encoding.
 */
using System.Text;
using Newtonsoft.Json;

namespace BrisaVo.App.Serialization
{
    public class JsonSerializer: IJsonSerializer
    {
        public byte[] ToBytes(object model)
        {
            var str = JsonConvert.SerializeObject(model);
            return Encoding.UTF8.GetBytes(str);
        }

        public T Deserialize<T>(byte[] data)
        {
            var str = Encoding.UTF8.GetString(data);
            return JsonConvert.DeserializeObject<T>(str);
        }
    }
}
