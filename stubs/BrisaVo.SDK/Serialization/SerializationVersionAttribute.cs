// Stand-in for the device maker's SDK: the version of a class's layout in the binary format. The stand-in
// knows one layout per class and writes no version.
using System;

namespace BrisaVo.SDK.Serialization
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SerializationVersionAttribute : Attribute
    {
        public SerializationVersionAttribute(int version)
        {
        }
    }
}
