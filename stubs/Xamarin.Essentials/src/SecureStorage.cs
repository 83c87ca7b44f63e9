// Stands in for Xamarin.Essentials.SecureStorage (on Android, values kept encrypted in the app's own shared
// preferences): the values are kept in a JSON file that the host names, apart from the app's files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// The file the values are kept in.
        /// </summary>
        public static string StorageFile { get; set; } = Path.Combine(AppContext.BaseDirectory, "securestorage.json");

        /// <summary>
        /// The value kept under key, or null.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (Sync)
            {
                Load().TryGetValue(key, out string value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (Sync)
            {
                Dictionary<string, string> values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns whether a value was kept under key.
        /// </summary>
        public static bool Remove(string key)
        {
            lock (Sync)
            {
                Dictionary<string, string> values = Load();
                bool removed = values.Remove(key);
                if (removed)
                {
                    Save(values);
                }
                return removed;
            }
        }

        private static Dictionary<string, string> Load()
        {
            return File.Exists(StorageFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(StorageFile))
                : new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            File.WriteAllText(StorageFile, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
