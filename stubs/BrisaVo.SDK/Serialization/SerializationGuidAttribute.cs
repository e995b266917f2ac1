// Stand-in for the device maker's SDK: names a class in the binary format, so that it is found again
// in whichever loaded assembly holds it.
using System;

namespace BrisaVo.SDK.Serialization
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class SerializationGuidAttribute : Attribute
    {
        public SerializationGuidAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }
    }
}
