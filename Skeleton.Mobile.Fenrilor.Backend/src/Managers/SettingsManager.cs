/*
 * Reads and writes app settings through the device settings store, each under a key built from one
 * shared prefix. The chosen language falls back from the saved code to the device culture and then
 * to the app default. A second language code is copied from the current one when
 * UpdateLastLanguageCode is called. Five kinds of data (public data, private data, custom pages,
 * news and news custom pages) each keep a last-checked and a last-loaded time. The Clear methods
 * remove either the checked time alone or both times. The single instance is created on the first
 * read of Instance.
 */
using System;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    /// <summary>
    /// User settings and the times of the last data checks and downloads, kept in the device
    /// settings. A time never saved reads as DateTime.MinValue.
    /// </summary>
    public class SettingsManager : AbsManager
    {
        /// <summary>
        /// Every key starts with this prefix, so changing it leaves values saved under the old keys
        /// unread.
        /// </summary>
        private const string KeyPrefix = "Fenrilor.Backend.Managers.SettingsManager.";
        private const string LanguageKey = KeyPrefix + "LanguageKey";
        private const string LastLanguageKey = KeyPrefix + "LastLanguageKey";
        private const string NotificationTimeIdKey = KeyPrefix + "NotificationTimeIdKey";
        private const string PushNotificationNewsKey = KeyPrefix + "PushNotificationNewsKey";
        private const string LastCheckedPublicDataKey = KeyPrefix + "LastCheckedPublicDataKey";
        private const string LastLoadedPublicDataKey = KeyPrefix + "LastLoadedPublicDataKey";
        private const string LastCheckedPrivateDataKey = KeyPrefix + "LastCheckedPrivateDataKey";
        private const string LastLoadedPrivateDataKey = KeyPrefix + "LastLoadedPrivateDataKey";
        private const string LastCheckedCustomPagesKey = KeyPrefix + "LastCheckedCustomPagesKey";
        private const string LastLoadedCustomPagesKey = KeyPrefix + "LastLoadedCustomPagesKey";
        private const string LastCheckedNewsKey = KeyPrefix + "LastCheckedNewsKey";
        private const string LastLoadedNewsKey = KeyPrefix + "LastLoadedNewsKey";
        private const string LastCheckedNewsCustomPagesKey = KeyPrefix + "LastCheckedNewsCustomPagesKey";
        private const string LastLoadedNewsCustomPagesKey = KeyPrefix + "LastLoadedNewsCustomPagesKey";

        /// <summary>
        /// Created lazily by Instance and then reused for the life of the process.
        /// </summary>
        private static SettingsManager instance = null;
        public static SettingsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SettingsManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private SettingsManager()
        {
        }

        #region Language

        /// <summary>
        /// The saved language, or the one matching the device language, or the base language.
        /// </summary>
        public Language LoadLanguage()
        {
            // When the saved code matches no configured language, FindLanguage returns null and
            // the fallbacks below run.
            Language language = FindLanguage(Device.Instance.Settings.GetVariable(LanguageKey, string.Empty));
            if (language == null)
            {
                // Tries the device culture name first (for example "cs-CZ") and then the app
                // default; the ?? is there because the culture lookup can give null.
                language = DataManager.GetAppLanguage(Device.Instance.LanguageManager.GetCurrentCultureInfo().Name) ?? DataManager.GetAppDefaultLanguage();
            }
            return language;
        }

        public void SaveLanguage(Language language)
        {
            // Stores only the Code, with the value before the key as in every SetVariable call
            // here; a null language throws NullReferenceException.
            Device.Instance.Settings.SetVariable(language.Code, LanguageKey);
        }

        /// <summary>
        /// The language of the last private data and custom pages downloaded; the current language
        /// until something was downloaded.
        /// </summary>
        public Language LoadLastLanguageCode()
        {
            // A stored code that is missing or no longer in the configured list falls back to the
            // whole LoadLanguage chain.
            return FindLanguage(Device.Instance.Settings.GetVariable(LastLanguageKey, string.Empty)) ?? LoadLanguage();
        }

        public void UpdateLastLanguageCode()
        {
            // Copies the current language's code, so after SaveLanguage and then this call, both
            // stored codes are the same.
            Device.Instance.Settings.SetVariable(LoadLanguage().Code, LastLanguageKey);
        }

        private static Language FindLanguage(string code)
        {
            // Returns the first configured language whose Code equals the given code exactly, or
            // null when none does.
            return BackendConfigurationFactory.GetLanguageList().FirstOrDefault(x => x.Code == code);
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Minutes of the reminder before an event starts; -1 means no reminder.
        /// </summary>
        public int LoadNotificationTimeId()
        {
            // Until a value is saved, the default of -1 applies, so there is no reminder.
            return Device.Instance.Settings.GetVariable(NotificationTimeIdKey, -1);
        }

        public void SaveNotificationTimeId(int id)
        {
            Device.Instance.Settings.SetVariable(id, NotificationTimeIdKey);
        }

        public bool LoadPushNotificationNews()
        {
            // Defaults to true, so news push notifications are on until false is saved.
            return Device.Instance.Settings.GetVariable(PushNotificationNewsKey, true);
        }

        public void SavePushNotificationsNews(bool value)
        {
            Device.Instance.Settings.SetVariable(value, PushNotificationNewsKey);
        }

        #endregion

        #region Public data

        /// <summary>
        /// The members in each data region pair a check time with a load time; ClearXChecked keeps
        /// the load time, while ClearXCheckedAndLoaded removes both.
        /// </summary>
        public DateTime LoadLastCheckedPublicData() => LoadTime(LastCheckedPublicDataKey);
        public void SaveLastCheckedPublicData(DateTime value) => SaveTime(value, LastCheckedPublicDataKey);
        public DateTime LoadLastLoadedPublicData() => LoadTime(LastLoadedPublicDataKey);
        public void SaveLastLoadedPublicData(DateTime value) => SaveTime(value, LastLoadedPublicDataKey);
        public void ClearPublicDataChecked() => ClearTimes(LastCheckedPublicDataKey);
        public void ClearPublicDataCheckedAndLoaded() => ClearTimes(LastCheckedPublicDataKey, LastLoadedPublicDataKey);

        #endregion

        #region Private data

        public DateTime LoadLastCheckedPrivateData() => LoadTime(LastCheckedPrivateDataKey);
        public void SaveLastCheckedPrivateData(DateTime value) => SaveTime(value, LastCheckedPrivateDataKey);
        public DateTime LoadLastLoadedPrivateData() => LoadTime(LastLoadedPrivateDataKey);
        public void SaveLastLoadedPrivateData(DateTime value) => SaveTime(value, LastLoadedPrivateDataKey);
        public void ClearPrivateDataChecked() => ClearTimes(LastCheckedPrivateDataKey);
        public void ClearPrivateDataCheckedAndLoaded() => ClearTimes(LastCheckedPrivateDataKey, LastLoadedPrivateDataKey);

        #endregion

        #region Custom pages

        public DateTime LoadLastCheckedCustomPages() => LoadTime(LastCheckedCustomPagesKey);
        public void SaveLastCheckedCustomPages(DateTime value) => SaveTime(value, LastCheckedCustomPagesKey);
        public DateTime LoadLastLoadedCustomPages() => LoadTime(LastLoadedCustomPagesKey);
        public void SaveLastLoadedCustomPages(DateTime value) => SaveTime(value, LastLoadedCustomPagesKey);
        public void ClearCustomPagesChecked() => ClearTimes(LastCheckedCustomPagesKey);
        public void ClearCustomPagesCheckedAndLoaded() => ClearTimes(LastCheckedCustomPagesKey, LastLoadedCustomPagesKey);

        #endregion

        #region News

        public DateTime LoadLastCheckedNews() => LoadTime(LastCheckedNewsKey);
        public void SaveLastCheckedNews(DateTime value) => SaveTime(value, LastCheckedNewsKey);
        public void SaveLastLoadedNews(DateTime value) => SaveTime(value, LastLoadedNewsKey);
        public void ClearNewsChecked() => ClearTimes(LastCheckedNewsKey);
        public void ClearNewsCheckedAndLoaded() => ClearTimes(LastCheckedNewsKey, LastLoadedNewsKey);

        public DateTime LoadLastCheckedNewsCustomPages() => LoadTime(LastCheckedNewsCustomPagesKey);
        public void SaveLastCheckedNewsCustomPages(DateTime value) => SaveTime(value, LastCheckedNewsCustomPagesKey);
        public DateTime LoadLastLoadedNewsCustomPages() => LoadTime(LastLoadedNewsCustomPagesKey);
        public void SaveLastLoadedNewsCustomPages(DateTime value) => SaveTime(value, LastLoadedNewsCustomPagesKey);
        public void ClearNewsCustomPagesCheckedAndLoaded() => ClearTimes(LastCheckedNewsCustomPagesKey, LastLoadedNewsCustomPagesKey);

        #endregion

        private static DateTime LoadTime(string key)
        {
            // With DateTime.MinValue as the default, a never-saved time is earlier than any real
            // time, so the time elapsed since it exceeds any realistic update timeout.
            return Device.Instance.Settings.GetVariable(key, DateTime.MinValue);
        }

        private static void SaveTime(DateTime value, string key)
        {
            Device.Instance.Settings.SetVariable(value, key);
        }

        /// <summary>
        /// The params array lets callers pass one key or two, and each key is cleared in turn.
        /// </summary>
        private static void ClearTimes(params string[] keys)
        {
            foreach (string key in keys)
            {
                Device.Instance.Settings.ClearVariable(key);
            }
        }
    }
}
