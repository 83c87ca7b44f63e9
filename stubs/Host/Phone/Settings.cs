// Stands in for the Android settings (SharedPreferences): typed values kept in one JSON file outside the
// data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Skeleton.Mobile.Framework.Device.Data;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Keeps every setting in a dictionary under one lock and rewrites the whole file after each
    /// change. When the file exists, the constructor rebuilds each value from its type name
    /// prefixed with "System." and its invariant text, so an int saved as ["Int32", "5"] reads back
    /// as an Int32 5. The typed getters return the given default for a missing key.
    /// </summary>
    public class Settings : ISettings
    {
        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The file holds each key as [type name, value as invariant text].
        /// </summary>
        public Settings(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file)))
                {
                    values[pair.Key] = Convert.ChangeType(pair.Value[1], Type.GetType("System." + pair.Value[0]), CultureInfo.InvariantCulture);
                }
            }
        }

        public override void ClearVariable(string key)
        {
            lock (values)
            {
                values.Remove(key);
                Save();
            }
        }

        public override void ClearSettings()
        {
            lock (values)
            {
                values.Clear();
                Save();
            }
        }

        public override void SetVariable(string value, string key) => Set(value, key);
        public override string GetVariable(string key, string defaultValue) => Get(key, defaultValue);

        public override void SetVariable(bool value, string key) => Set(value, key);
        public override bool GetVariable(string key, bool defaultValue) => Get(key, defaultValue);

        public override void SetVariable(int value, string key) => Set(value, key);
        public override int GetVariable(string key, int defaultValue) => Get(key, defaultValue);

        public override void SetVariable(long value, string key) => Set(value, key);
        public override long GetVariable(string key, long defaultValue) => Get(key, defaultValue);

        public override void SetVariable(float value, string key) => Set(value, key);
        public override float GetVariable(string key, float defaultValue) => Get(key, defaultValue);

        /// <summary>
        /// A null value removes the key, as SharedPreferences does.
        /// </summary>
        private void Set(object value, string key)
        {
            lock (values)
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Save();
            }
        }

        /// <summary>
        /// A key stored under another type throws, as SharedPreferences' ClassCastException does.
        /// </summary>
        private T Get<T>(string key, T defaultValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out object value))
                {
                    return defaultValue;
                }
                if (!(value is T))
                {
                    throw new InvalidCastException($"Setting {key} holds {value.GetType().Name}, not {typeof(T).Name}.");
                }
                return (T)value;
            }
        }

        private void Save()
        {
            var stored = new Dictionary<string, string[]>();
            foreach (var pair in values)
            {
                stored[pair.Key] = new[] { pair.Value.GetType().Name, Convert.ToString(pair.Value, CultureInfo.InvariantCulture) };
            }
            File.WriteAllText(file, JsonSerializer.Serialize(stored));
        }
    }
}
