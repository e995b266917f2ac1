// Stand-in for the device maker's SDK: its binary object format. A value is a tag byte and its content:
// bool, int, double, DateTime and string as themselves, a one-dimensional array as its element type and
// items (primitive items as their bytes), an IMxSerializable object as its type's SerializationGuid and
// named values, rebuilt through its MxSerializationInfo constructor. Deserialize reads exactly one object,
// so several can follow each other in one stream, and bytes after it are left alone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Serialization
{
    public class BinarySerializer : IBinarySerializer
    {
        private const byte TagNull = 0, TagObject = 1, TagArray = 2, TagBoolean = 3, TagInt32 = 4, TagDouble = 5,
            TagDateTime = 6, TagString = 7;
        private static readonly ConcurrentDictionary<Guid, Type> _types = new ConcurrentDictionary<Guid, Type>();

        public void Serialize(Stream stream, object graph)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                write(writer, graph);
            }
        }

        public object Deserialize(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                return read(reader);
            }
        }

        private static void write(BinaryWriter writer, object value)
        {
            if (value == null)
            {
                writer.Write(TagNull);
            }
            else if (value is IMxSerializable serializable)
            {
                var info = new MxSerializationInfo();
                serializable.GetObjectData(info);
                writer.Write(TagObject);
                writeType(writer, value.GetType());
                writer.Write(info.Values.Count);
                foreach (var item in info.Values)
                {
                    writer.Write(item.Key);
                    write(writer, item.Value);
                }
            }
            else if (value is Array array)
            {
                var elementType = array.GetType().GetElementType();
                writer.Write(TagArray);
                writeType(writer, elementType);
                writer.Write(array.Length);
                if (elementType.IsPrimitive)
                {
                    var bytes = new byte[Buffer.ByteLength(array)];
                    Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
                    writer.Write(bytes);
                }
                else
                {
                    foreach (var item in array)
                    {
                        write(writer, item);
                    }
                }
            }
            else if (value is bool boolean)
            {
                writer.Write(TagBoolean);
                writer.Write(boolean);
            }
            else if (value is int integer)
            {
                writer.Write(TagInt32);
                writer.Write(integer);
            }
            else if (value is double number)
            {
                writer.Write(TagDouble);
                writer.Write(number);
            }
            else if (value is DateTime time)
            {
                writer.Write(TagDateTime);
                writer.Write(time.ToBinary());
            }
            else if (value is string text)
            {
                writer.Write(TagString);
                writer.Write(text);
            }
            else
            {
                throw new SerializationException($"{value.GetType()} is not serializable.");
            }
        }

        private static object read(BinaryReader reader)
        {
            var tag = reader.ReadByte();
            switch (tag)
            {
                case TagNull: return null;
                case TagObject: return readObject(reader);
                case TagArray: return readArray(reader);
                case TagBoolean: return reader.ReadBoolean();
                case TagInt32: return reader.ReadInt32();
                case TagDouble: return reader.ReadDouble();
                case TagDateTime: return DateTime.FromBinary(reader.ReadInt64());
                case TagString: return reader.ReadString();
                default: throw new SerializationException($"Unknown tag {tag}.");
            }
        }

        private static object readObject(BinaryReader reader)
        {
            var type = readType(reader);
            var info = new MxSerializationInfo();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var name = reader.ReadString();
                info.AddValue(name, read(reader));
            }
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { info }, null);
        }

        private static Array readArray(BinaryReader reader)
        {
            var elementType = readType(reader);
            var array = Array.CreateInstance(elementType, reader.ReadInt32());
            if (elementType.IsPrimitive)
            {
                var bytes = reader.ReadBytes(Buffer.ByteLength(array));
                Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
            }
            else
            {
                for (var i = 0; i < array.Length; i++)
                {
                    array.SetValue(read(reader), i);
                }
            }
            return array;
        }

        /// <summary>
        /// A type with a SerializationGuid is written as the Guid, any other by its assembly-qualified name.
        /// </summary>
        private static void writeType(BinaryWriter writer, Type type)
        {
            var guid = type.GetCustomAttribute<SerializationGuidAttribute>(false);
            writer.Write(guid?.Guid.ToString() ?? type.AssemblyQualifiedName);
        }

        private static Type readType(BinaryReader reader)
        {
            var name = reader.ReadString();
            return Guid.TryParse(name, out var guid) ? _types.GetOrAdd(guid, findType) : Type.GetType(name, true);
        }

        private static Type findType(Guid guid)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic).SelectMany(loadableTypes)
                .FirstOrDefault(x => x.GetCustomAttribute<SerializationGuidAttribute>(false)?.Guid == guid)
                ?? throw new SerializationException($"No loaded assembly holds the type {guid}.");
        }

        private static IEnumerable<Type> loadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }
    }
}
