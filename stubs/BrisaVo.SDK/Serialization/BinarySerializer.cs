// Stand-in for the device maker's SDK: its binary object format. Each object is a 4-byte mark and one
// value. A value is a tag byte and its content: scalars by type code, enums, arrays and List<T> by
// element type, and IMxSerializable objects as their type's SerializationGuid, version and named
// values, rebuilt through their MxSerializationInfo constructor. Deserialize reads exactly one object,
// so several can follow each other in one stream, and bytes after it are left alone.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Text;
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Serialization
{
    public class BinarySerializer : IBinarySerializer
    {
        private static readonly byte[] Mark = { (byte)'M', (byte)'X', (byte)'B', 1 };
        private const byte TagNull = 0, TagScalar = 1, TagTimeSpan = 2, TagEnum = 3, TagPrimitiveArray = 4,
            TagArray = 5, TagList = 6, TagObject = 7;
        private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

        public void Serialize(Stream stream, object graph)
        {
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                writer.Write(Mark);
                write(writer, graph);
            }
        }

        public object Deserialize(Stream stream)
        {
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                if (!reader.ReadBytes(Mark.Length).SequenceEqual(Mark))
                {
                    throw new SerializationException("The stream holds no serialized object here.");
                }
                return read(reader);
            }
        }

        private static void write(BinaryWriter writer, object value)
        {
            var type = value?.GetType();
            if (value == null)
            {
                writer.Write(TagNull);
            }
            else if (value is IMxSerializable serializable)
            {
                writer.Write(TagObject);
                writeType(writer, type);
                writer.Write(type.GetCustomAttribute<SerializationVersionAttribute>(false)?.Version ?? 0);
                var info = new MxSerializationInfo();
                serializable.GetObjectData(info);
                var values = info.Values.ToList();
                writer.Write(values.Count);
                foreach (var item in values)
                {
                    writer.Write(item.Key);
                    write(writer, item.Value);
                }
            }
            else if (type.IsEnum)
            {
                writer.Write(TagEnum);
                writeType(writer, type);
                writer.Write(Convert.ToInt64(value));
            }
            else if (value is TimeSpan span)
            {
                writer.Write(TagTimeSpan);
                writer.Write(span.Ticks);
            }
            else if (value is Array array && type.GetArrayRank() == 1)
            {
                var elementType = type.GetElementType();
                writer.Write(elementType.IsPrimitive ? TagPrimitiveArray : TagArray);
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
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                writer.Write(TagList);
                writeType(writer, type.GetGenericArguments()[0]);
                writer.Write(list.Count);
                foreach (var item in list)
                {
                    write(writer, item);
                }
            }
            else
            {
                writer.Write(TagScalar);
                var code = Type.GetTypeCode(type);
                writer.Write((byte)code);
                switch (code)
                {
                    case TypeCode.Boolean: writer.Write((bool)value); break;
                    case TypeCode.Char: writer.Write((ushort)(char)value); break;
                    case TypeCode.SByte: writer.Write((sbyte)value); break;
                    case TypeCode.Byte: writer.Write((byte)value); break;
                    case TypeCode.Int16: writer.Write((short)value); break;
                    case TypeCode.UInt16: writer.Write((ushort)value); break;
                    case TypeCode.Int32: writer.Write((int)value); break;
                    case TypeCode.UInt32: writer.Write((uint)value); break;
                    case TypeCode.Int64: writer.Write((long)value); break;
                    case TypeCode.UInt64: writer.Write((ulong)value); break;
                    case TypeCode.Single: writer.Write((float)value); break;
                    case TypeCode.Double: writer.Write((double)value); break;
                    case TypeCode.Decimal: writer.Write((decimal)value); break;
                    case TypeCode.DateTime: writer.Write(((DateTime)value).ToBinary()); break;
                    case TypeCode.String: writer.Write((string)value); break;
                    default: throw new SerializationException($"{type} is not serializable.");
                }
            }
        }

        private static object read(BinaryReader reader)
        {
            var tag = reader.ReadByte();
            switch (tag)
            {
                case TagNull:
                    return null;
                case TagObject:
                    return readObject(reader);
                case TagEnum:
                    return Enum.ToObject(readType(reader), reader.ReadInt64());
                case TagTimeSpan:
                    return new TimeSpan(reader.ReadInt64());
                case TagPrimitiveArray:
                {
                    var array = Array.CreateInstance(readType(reader), reader.ReadInt32());
                    var length = Buffer.ByteLength(array);
                    var bytes = reader.ReadBytes(length);
                    if (bytes.Length != length)
                    {
                        throw new EndOfStreamException();
                    }
                    Buffer.BlockCopy(bytes, 0, array, 0, length);
                    return array;
                }
                case TagArray:
                {
                    var array = Array.CreateInstance(readType(reader), reader.ReadInt32());
                    for (var i = 0; i < array.Length; i++)
                    {
                        array.SetValue(read(reader), i);
                    }
                    return array;
                }
                case TagList:
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(readType(reader)));
                    var count = reader.ReadInt32();
                    for (var i = 0; i < count; i++)
                    {
                        list.Add(read(reader));
                    }
                    return list;
                }
                case TagScalar:
                    return readScalar(reader);
                default:
                    throw new SerializationException($"Unknown tag {tag}.");
            }
        }

        private static object readScalar(BinaryReader reader)
        {
            var code = (TypeCode)reader.ReadByte();
            switch (code)
            {
                case TypeCode.Boolean: return reader.ReadBoolean();
                case TypeCode.Char: return (char)reader.ReadUInt16();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Decimal: return reader.ReadDecimal();
                case TypeCode.DateTime: return DateTime.FromBinary(reader.ReadInt64());
                case TypeCode.String: return reader.ReadString();
                default: throw new SerializationException($"Unknown type code {code}.");
            }
        }

        private static object readObject(BinaryReader reader)
        {
            var type = readType(reader);
            reader.ReadInt32();
            var info = new MxSerializationInfo();
            var count = reader.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var name = reader.ReadString();
                info.AddValue(name, read(reader));
            }
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(MxSerializationInfo) }, null);
            if (constructor == null)
            {
                throw new SerializationException($"{type} has no constructor taking MxSerializationInfo.");
            }
            try
            {
                return constructor.Invoke(new object[] { info });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static void writeType(BinaryWriter writer, Type type)
        {
            var guid = type.GetCustomAttribute<SerializationGuidAttribute>(false);
            writer.Write(guid != null ? "G" + guid.Guid.ToString("N") : "T" + type.FullName);
        }

        private static Type readType(BinaryReader reader)
        {
            var name = reader.ReadString();
            if (_types.TryGetValue(name, out var type))
            {
                return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
            {
                if (name.StartsWith("T"))
                {
                    type = assembly.GetType(name.Substring(1));
                    if (type != null)
                    {
                        return _types[name] = type;
                    }
                    continue;
                }
                foreach (var candidate in loadableTypes(assembly))
                {
                    var guid = candidate.GetCustomAttribute<SerializationGuidAttribute>(false);
                    if (guid != null)
                    {
                        _types["G" + guid.Guid.ToString("N")] = candidate;
                    }
                }
                if (_types.TryGetValue(name, out type))
                {
                    return type;
                }
            }
            throw new SerializationException($"No loaded assembly holds the type '{name.Substring(1)}'.");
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
