/*
 * Picks a value serializer by exact type match for string, bool or Color, creating a new instance
 * on each call; any other type, bool? included, throws NotSupportedException.
 */
using System;

namespace BrisaVo.App.Serialization
{
    internal class ValueSerilizerFactory
    {
        public IValueSerializer Find(Type type)
        {
            if (type == typeof(string))
                return new StringValueSerializer();
            if (type == typeof(bool))
                return new BoolValueSerializer();
            if (type == typeof(System.Drawing.Color))
                return new ColorValueSerializer();

            throw new NotSupportedException($"There is no serializer for {type}");                        
        }
    }
}
