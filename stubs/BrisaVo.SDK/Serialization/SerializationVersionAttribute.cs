// Stand-in for the device maker's SDK: the version of a class's layout in the binary format.
using System;

namespace BrisaVo.SDK.Serialization
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SerializationVersionAttribute : Attribute
    {
        public SerializationVersionAttribute(int version)
        {
            Version = version;
        }

        public int Version { get; }
    }
}
