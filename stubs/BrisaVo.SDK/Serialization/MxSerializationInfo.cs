// Stand-in for the device maker's SDK: the named values an object writes and is rebuilt from.
using System.Collections.Generic;

namespace BrisaVo.SDK.Serialization
{
    public class MxSerializationInfo
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal IReadOnlyDictionary<string, object> Values => _values;

        /// <summary>
        /// Values are null, bool, int, double, DateTime, strings, IMxSerializable objects, and arrays of primitives
        /// or of these.
        /// </summary>
        public void AddValue(string name, object value)
        {
            _values[name] = value;
        }

        public object GetValue(string name)
        {
            return _values[name];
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
            return (int)GetValue(name);
        }

        public string GetString(string name)
        {
            return (string)GetValue(name);
        }
    }
}
