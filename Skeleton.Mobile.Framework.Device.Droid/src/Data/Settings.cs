/*
 * Stores and reads typed key-value settings in the app's default SharedPreferences. Every call
 * fetches the preferences from the current context, so after RefreshContext later calls use the
 * new context against the same per-app file. Writes go through an editor and Apply. Each Get
 * returns the given default when the key is absent. It also returns the default when the read
 * throws an ArgumentException.
 */
using Android.Content;
using AndroidX.Preference;
using Skeleton.Mobile.Framework.Device.Data;
using Skeleton.Mobile.Framework.Device.Droid.ContextTools;
using System;

namespace Skeleton.Mobile.Framework.Device.Droid.Data
{
    /// <summary>
    /// Store persistent variables
    /// </summary>
    internal class Settings : ISettings, IContextTool
    {
        #region Instance Variables

        /// <summary>
        /// Replaced by RefreshContext; read on every call, never cached alongside the preferences
        /// object.
        /// </summary>
        private Context context;

        #endregion

        #region Constructor
        public Settings(Context context)
        {
            this.context = context;
        }

        public void RefreshContext(Context context)
        {
            this.context = context;
        }
        #endregion

        #region Clear
        public override void ClearVariable(string key)
        {
            // The using block disposes only the managed wrapper; the stored values persist.
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.Remove(key);
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so a read right after sees the new value.
                edit.Apply();
            }
        }

        /// <summary>
        /// Removes every key in the default preferences file, including keys written by other code
        /// that shares it.
        /// </summary>
        public override void ClearSettings()
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.Clear();
                edit.Apply();
            }
        }

        #endregion

        #region SetVariable Methods

        /// <summary>
        /// SharedPreferences remembers the stored type, so read a key with the GetVariable overload
        /// of the same type, e.g. a value saved as Int32 should not be read as Int64.
        /// </summary>
        public override void SetVariable(string value, string key)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.PutString(key, value);
                edit.Apply();
            }
        }
        public override string GetVariable(string key, string defaultValue)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                try
                {
                    // A missing key yields defaultValue; a key stored under another type makes the
                    // read fail instead.
                    string value = pref.GetString(key, defaultValue);
                    return value;
                }
                catch (ArgumentException)
                {
                    // Only ArgumentException is turned into the default; any other exception
                    // propagates to the caller.
                    return defaultValue;
                }
            }
        }

        public override void SetVariable(bool value, string key)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.PutBoolean(key, value);
                edit.Apply();
            }
        }
        public override bool GetVariable(string key, bool defaultValue)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                try
                {
                    bool value = pref.GetBoolean(key, defaultValue);
                    return value;
                }
                catch (ArgumentException)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Int32 and Int64 are stored as distinct types, so pick the overload that matches the
        /// later read.
        /// </summary>
        public override void SetVariable(Int32 value, string key)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.PutInt(key, value);
                edit.Apply();
            }
        }
        public override Int32 GetVariable(string key, Int32 defaultValue)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                try
                {
                    Int32 value = pref.GetInt(key, defaultValue);
                    return value;
                }
                catch (ArgumentException)
                {
                    return defaultValue;
                }
            }
        }

        public override void SetVariable(Int64 value, string key)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.PutLong(key, value);
                edit.Apply();
            }
        }
        public override Int64 GetVariable(string key, Int64 defaultValue)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                try
                {
                    Int64 value = pref.GetLong(key, defaultValue);
                    return value;
                }
                catch (ArgumentException)
                {
                    return defaultValue;
                }
            }
        }

        public override void SetVariable(float value, string key)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                var edit = pref.Edit();
                edit.PutFloat(key, value);
                edit.Apply();
            }
        }
        /// <summary>
        /// Follows the same fallback rule as the other typed reads.
        /// </summary>
        public override float GetVariable(string key, float defaultValue)
        {
            using (var pref = PreferenceManager.GetDefaultSharedPreferences(context))
            {
                try
                {
                    return pref.GetFloat(key, defaultValue);
                }
                catch (ArgumentException)
                {
                    return defaultValue;
                }
            }
        }

        #endregion
    }
}
