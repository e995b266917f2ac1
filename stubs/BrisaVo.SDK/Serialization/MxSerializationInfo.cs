// Stand-in for the device maker's SDK: the named values an object writes and is rebuilt from.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrisaVo.SDK.Serialization
{
    public class MxSerializationInfo
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal IEnumerable<KeyValuePair<string, object>> Values => _values;

        /// <summary>
        /// Values are null, primitives, strings, DateTime, TimeSpan, enums, arrays and List&lt;T&gt; of
        /// these, and IMxSerializable objects.
        /// </summary>
        public void AddValue(string name, object value)
        {
            _values[name] = value;
        }

        public object GetValue(string name)
        {
            if (!_values.TryGetValue(name, out var value))
            {
                throw new SerializationException($"No value named '{name}'.");
            }
            return value;
        }

        public T Get<T>(string name, T defaultValue)
        {
            return _values.TryGetValue(name, out var value) ? (T)value : defaultValue;
        }

        public bool GetBoolean(string name)
        {
            return (bool)GetValue(name);
        }

        public int GetInt32(string name)
        {
            return Convert.ToInt32(GetValue(name));
        }

        public string GetString(string name)
        {
            return (string)GetValue(name);
        }
    }
}
