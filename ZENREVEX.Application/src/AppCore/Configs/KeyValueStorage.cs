/*
 * Keeps application settings as string pairs in one dictionary and persists them to a settings
 * file through the SdkServiceLocator serializer. Create loads the file at startup and falls back
 * to an empty store on any exception. Typed overloads convert values to and from text: ints and
 * bools with ToString, and Points and Sizes as two numbers joined by a semicolon. Nothing reaches
 * disk until Save runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Serialization;

namespace ZENREVEX.Application.AppCore.Configs
{
    [SerializationGuid("B9BBB6F2-81CD-4637-89CD-9A8C53FD405A")]
    [SerializationVersion(1)]
    public class KeyValueStorage : IMxSerializable, IKeyValueStorage
    {
        private readonly IBinarySerializer _binarySerializer;
        private const string MEMORY_KEYS_ATTR = "MEMORY_KEYS";

        public KeyValueStorage()
        {
            _binarySerializer = SdkServiceLocator.Serializer();
        }

        /// <summary>
        /// Reads the comma-separated key list written by GetObjectData, then each key's own
        /// attribute; chaining to this() also sets the serializer Save needs on loaded instances.
        /// </summary>
        protected KeyValueStorage(MxSerializationInfo info) : this()
        {
            foreach (var item in info.Get(MEMORY_KEYS_ATTR, "").Split(new[] { ',' }))
            {
                _memory.Add(item, info.Get(item, ""));
            }
        }

        public void GetObjectData(MxSerializationInfo info)
        {
            // Writes the key list first so the loading constructor knows which attributes to read:
            // keys a and b give MEMORY_KEYS = "a,b" plus attributes a and b.
            info.AddValue(MEMORY_KEYS_ATTR, string.Join(",", _memory.Select(x => x.Key)));

            foreach (var item in _memory)
            {
                info.AddValue(item.Key, item.Value);
            }
        }

        #region static

        /// <summary>
        /// A missing file, unreadable data or a failed cast all yield an empty storage instead of
        /// an exception.
        /// </summary>
        public static KeyValueStorage Create()
        {
            try
            {
                var serializer = SdkServiceLocator.Serializer();
                using (var stream = File.OpenRead(GetFileName()))
                {
                    return (KeyValueStorage)serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return new KeyValueStorage();
            }
        }

        /// <summary>
        /// File.Create truncates any existing file, so the whole file is replaced.
        /// </summary>
        public void Save()
        {
            using (var stream = File.Create(GetFileName()))
            {
                _binarySerializer.Serialize(stream, this);
            }
        }

        /// <summary>
        /// Get value from the storage
        /// </summary>
        /// <param name="name">Value name</param>
        /// <returns></returns>
        public string Get(string name)
        {
            return Get(name, null);
        }

        /// <summary>
        /// Get value from the storage
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="defaultValue">If value does not exist</param>
        /// <returns></returns>
        public string Get(string name, string defaultValue)
        {
            if (!_memory.ContainsKey(name))
                return defaultValue;
            return _memory[name];
        }

        /// <summary>
        /// Set value to the storage
        /// </summary>
        /// <param name="name">Value name</param>
        /// <param name="value">Value</param>
        /// <returns></returns>
        public void Set(string name, string value)
        {
            if (!_memory.ContainsKey(name))
            {
                _memory.Add(name, value);
                return;
            }

            _memory[name] = value;
        }

        /// <summary>
        /// Unlike the string overload, a missing key gets the default stored, so the next Save
        /// persists it; Convert.ToInt32 throws if the stored text is not a number.
        /// </summary>
        public int Get(string name, int defaultValue)
        {
            if (!_memory.ContainsKey(name))
                _memory.Add(name, defaultValue.ToString());
            return Convert.ToInt32(_memory[name]);
        }

        /// <summary>
        /// A missing key stores "True" or "False", which Convert.ToBoolean then parses.
        /// </summary>
        public bool Get(string name, bool defaultValue)
        {
            if (!_memory.ContainsKey(name))
                _memory.Add(name, defaultValue.ToString());
            return Convert.ToBoolean(_memory[name]);
        }

        public void Set(string name, int value)
        {
            if (!_memory.ContainsKey(name))
            {
                _memory.Add(name, value.ToString());
                return;
            }

            _memory[name] = value.ToString();
        }

        public void Set(string name, bool value)
        {
            if (!_memory.ContainsKey(name))
            {
                _memory.Add(name, value.ToString());
                return;
            }

            _memory[name] = value.ToString();
        }

        /// <summary>
        /// Expects the "X;Y" text written by Set: Point(10, -5) is stored as "10;-5". Values that
        /// IsEmpty rejects, or that split into other than two parts, return defaultValue without
        /// storing it; non-numeric parts make int.Parse throw.
        /// </summary>
        public Point Get(string name, Point defaultValue)
        {
            var value = Get(name);
            if (value.IsEmpty())
                return defaultValue;

            var parts = value.Split(';');
            if (parts.Length != 2)
                return defaultValue;

            return new Point(int.Parse(parts[0]), int.Parse(parts[1]));
        }

        public void Set(string name, Point value)
        {
            Set(name, $"{value.X};{value.Y}");
        }

        public Size Get(string name, Size defaultValue)
        {
            var value = Get(name);
            if (value.IsEmpty())
                return defaultValue;

            var parts = value.Split(';');
            if (parts.Length != 2)
                return defaultValue;

            return new Size(int.Parse(parts[0]), int.Parse(parts[1]));
        }

        public void Set(string name, Size value)
        {
            Set(name, $"{value.Width};{value.Height}");
        }

        #endregion

        #region private

        private readonly Dictionary<string, string> _memory = new Dictionary<string, string>();

        /// <summary>
        /// Reading MexConfig.Folder.App creates the application folders on first use.
        /// </summary>
        private static string GetFileName()
        {
            return $"{MexConfig.Folder.App}\\{"devmex_settings.mx"}";
        }

        #endregion

    }

}
