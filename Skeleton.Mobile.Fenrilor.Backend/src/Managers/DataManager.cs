/*
 * Loads, caches and replaces the app's locally stored data: a schedule read from a
 * language-specific XML file, account data from a private XML file, and news from a JSON file.
 * LanguageManager builds each file name from the current or last language code at the moment the
 * property is read, so the same call can reach a different file after a language switch. Static
 * fields hold the cached schedule and account. Three SemaphoreSlim instances with a count of one
 * serialize loading, saving and clearing of those files. ClearData is the only method here that
 * holds two locks at once, taking the schedule lock before the account lock. The remaining methods
 * map a device culture code to a configured Language.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Skeleton.Mobile.Fenrilor.Backend.AppModels;
    using Skeleton.Mobile.Fenrilor.Backend.Configuration;
    using Skeleton.Mobile.Fenrilor.Backend.DataAccess.InternalStorage;
    using Skeleton.Mobile.Fenrilor.Backend.Models;
    using Skeleton.Mobile.Framework.Data.Http;
    using Skeleton.Mobile.Framework.Device;
    using Skeleton.Mobile.Framework.Device.Files;
    using Skeleton.Mobile.Framework.Error.Log;
    using Skeleton.Mobile.Framework.Tools;
    using Xamarin.Essentials;

    /// <summary>
    /// All members are static, so the caches and locks are shared by every caller in the process.
    /// </summary>
    public static class DataManager
    {
        /// <summary>
        /// Settings key under which DataInitialized is stored as a bool; it is read with a default
        /// of false.
        /// </summary>
        const string DataInitializedKey = "Fenrilor.Backend.Managers.DataManager.DataInitializedKey";

        /// <summary>
        /// Builds storage file names as base name, '_', a language code and '.xml'. Nothing is
        /// cached, so every read asks SettingsManager again.
        /// </summary>
        internal static class LanguageManager
        {
            private static readonly string publicBaseFileName = "Fenrilor_serialized";
            private static readonly string privateBaseFileName = "Fenrilor_accounts_serialized";
            private static readonly string newsFileName = "Fenrilor_news";

            /// <summary>
            /// File names depend on the language selected at the time of reading, so the same
            /// property can point to a different file after the language changes. For example, with
            /// code "cs-CZ" this gives "Fenrilor_serialized_cs-CZ.xml".
            /// </summary>
            public static string XmlDataFileName
            {
                get
                {
                    return LanguageManager.publicBaseFileName + "_" + SettingsManager.Instance.LoadLanguage().Code + ".xml";
                }
            }

            /// <summary>
            /// Account file for the current language, e.g. 'Fenrilor_accounts_serialized_en-US.xml'
            /// for code 'en-US'; GetAccountInfo and SaveNewPrivateData use it.
            /// </summary>
            public static string XmlPrivateDataFileName
            {
                get
                {
                    return LanguageManager.privateBaseFileName + "_" + SettingsManager.Instance.LoadLanguage().Code + ".xml";
                }
            }

            /// <summary>
            /// Account file named with the code from LoadLastLanguageCode instead of LoadLanguage;
            /// GetAccountInfo falls back to it when the current language has no account file.
            /// </summary>
            public static string XmlLastPrivateDataFileName
            {
                get
                {
                    return LanguageManager.privateBaseFileName + "_" + SettingsManager.Instance.LoadLastLanguageCode().Code + ".xml";
                }
            }

            /// <summary>
            /// The name keeps the .xml suffix, but LoadNewsData parses the file's content as JSON.
            /// </summary>
            public static string XmlNewsFileName
            {
                get
                {
                    return LanguageManager.newsFileName + "_" + SettingsManager.Instance.LoadLanguage().Code + ".xml";
                }
            }

            /// <summary>
            /// One name per configured language, built fresh on each read. DeleteAccountData uses
            /// it so that the account files of every language are removed, not only the current
            /// one.
            /// </summary>
            public static List<string> AllPrivateDataFiles
            {
                get
                {
                    List<string> output = new List<string>();
                    foreach (Language language in BackendConfigurationFactory.GetLanguageList())
                    {
                        output.Add(privateBaseFileName + "_" + language.Code + ".xml");
                    }
                    return output;
                }
            }
        }

        /// <summary>
        /// Fully enriched schedule, cached after the first successful GetData. Null means it must
        /// be rebuilt from file; ForceScheduleDataRefresh and ClearData set it back to null.
        /// </summary>
        private static Schedule scheduleData;
        /// <summary>
        /// Cached account. accountDataFileName records which file it was read from, so
        /// CheckAccountCache can tell whether it still matches the current language.
        /// </summary>
        private static Account accountData;
        private static string accountDataFileName;
        /// <summary>
        /// An initial count of one makes each semaphore an async mutex: semaphoreData around the
        /// schedule cache and public file, semaphoreAccount around the account cache and files,
        /// semaphoreNews around news reads.
        /// </summary>
        private static SemaphoreSlim semaphoreData = new SemaphoreSlim(1);
        private static SemaphoreSlim semaphoreAccount = new SemaphoreSlim(1);
        private static SemaphoreSlim semaphoreNews = new SemaphoreSlim(1);

        /// <summary>
        /// Double-checked lazy load: the unlocked null check returns the cache cheaply, and the
        /// check is repeated inside the lock so that concurrent first callers build the schedule
        /// only once. Order matters: configuration comes first because section and category colors
        /// are read from it, and the enriched sections and categories are then passed to the film,
        /// package and event loaders. If any step throws, the cache stays null and the exception
        /// propagates after the lock is released, so the next call retries from the file.
        /// </summary>
        internal static async System.Threading.Tasks.Task<Schedule> GetData()
        {
            if (DataManager.scheduleData != null)
            {
                return DataManager.scheduleData;
            }
            Schedule output = null;

            try
            {
                await DataManager.semaphoreData.WaitAsync();

                if (DataManager.scheduleData == null)
                {
                    // Reads and deserializes the current-language public XML file; invalid XML
                    // makes the serializer throw here.
                    Schedule data = await LoadData();

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadConfiguration - begin");
                    data.ConfigurationData = LoadingDataTools.LoadConfiguration(data.Configuration);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadSectionColors - begin");
                    data.Sections = LoadingDataTools.LoadSectionColors(data.ConfigurationData, data.Sections);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadCategoriesColors - begin");
                    data.Categories = LoadingDataTools.LoadCategoryColors(data.ConfigurationData, data.Categories);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadData end; LoadFilmsInfo - begin");
                    data.Films = await LoadingDataTools.LoadFilmsInfo(data.Films, data.Sections, data.Venues);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadFilmsInfo end; LoadFilmPackagesInfo - begin");
                    data.FilmPackages = await LoadingDataTools.LoadFilmPackagesInfo(data.FilmPackages, data.Sections, data.Venues);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadFilmPackagesInfo end; LoadPublicEventsInfo - begin");
                    data.PublicEvents = await LoadingDataTools.LoadPublicEventsInfo(data.PublicEvents, data.Venues, data.Categories);

                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadPublicEventsInfo end; LoadFilmPackageScreeningsToFilms - begin");
                    // Runs last because it needs the already loaded packages; its result replaces
                    // the film list built above.
                    data.Films = LoadingDataTools.LoadFilmPackageScreeningsToFilms(data.Films, data.FilmPackages);
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - LoadFilmPackageScreeningsToFilms end");

                    // Stored only after every enrichment step has succeeded, so callers taking the
                    // unlocked fast path never see a half-built schedule.
                    DataManager.scheduleData = data;

                    await DataManager.LogData();
                }
            }
            finally
            {
                // Read inside finally so the result also covers the case where another caller had
                // already filled the cache before this one got the lock.
                output = DataManager.scheduleData;
                DataManager.semaphoreData.Release();
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "INIT DATA - SemaphoreData.Release");
            }
            return output;
        }

        /// <summary>
        /// Triggers the full schedule load on first use, so the first call costs as much as
        /// GetData.
        /// </summary>
        public static async System.Threading.Tasks.Task<Configuration> GetConfiguration()
        {
            return (await DataManager.GetData()).ConfigurationData;
        }

        /// <summary>
        /// Null when GetAccountInfo returned null, which includes failures it logged and swallowed.
        /// </summary>
        internal static async System.Threading.Tasks.Task<Account> GetAccount()
        {
            AccountInfo accountInfo = await DataManager.GetAccountInfo();
            if (accountInfo != null)
            {
                return accountInfo.AccountData;
            }
            return null;
        }

        /// <summary>
        /// Resolves account data under semaphoreAccount in three steps. It reuses the cache when
        /// that still matches the current or fallback file, otherwise reads the current-language
        /// file, and otherwise reads the last-language file. Source records which of the two files
        /// the data came from. Exceptions are logged, not thrown. If one occurs before the new
        /// AccountInfo is created the result is null; if it occurs while a file is being read, the
        /// result is an AccountInfo whose AccountData is null.
        /// </summary>
        internal static async System.Threading.Tasks.Task<AccountInfo> GetAccountInfo()
        {
            AccountInfo output = null;
            try
            {
                await DataManager.semaphoreAccount.WaitAsync();

                string fileName = DataManager.LanguageManager.XmlPrivateDataFileName;
                AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(fileName);
                // The cache is consulted only when something is loaded; CheckAccountCache returns
                // null when the cached file no longer applies.
                if (DataManager.accountData != null)
                {
                    output = DataManager.CheckAccountCache(fileManager, fileName);
                }
                if (output == null)
                {
                    output = new AccountInfo();
                    // Example: with language 'de-DE', no de-DE account file and last code 'en-US',
                    // the else branch loads 'Fenrilor_accounts_serialized_en-US.xml' and reports
                    // LastXmlFile.
                    if (fileManager.Exists())
                    {
                        DataManager.accountData = await DataManager.LoadAccountData(fileName);
                        DataManager.accountDataFileName = fileName;
                        output.Source = AcountDataSource.CurrentXmlFile;
                    }
                    else
                    {
                        DataManager.accountData = await DataManager.LoadAccountData(DataManager.LanguageManager.XmlLastPrivateDataFileName);
                        // The file name is stored with the data so that a later call can match the
                        // cache against it.
                        DataManager.accountDataFileName = DataManager.LanguageManager.XmlLastPrivateDataFileName;
                        output.Source = AcountDataSource.LastXmlFile;
                    }
                    output.AccountData = DataManager.accountData;
                }
            }
            catch (Exception ex)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, ex);
            }
            finally
            {
                DataManager.semaphoreAccount.Release();
            }
            return output;
        }

        /// <summary>
        /// There is no cache: each call re-reads and parses the news file under semaphoreNews. It
        /// returns null when the file does not exist, and exceptions propagate to the caller.
        /// </summary>
        public static async System.Threading.Tasks.Task<List<News>> GetNews()
        {
            List<News> output = null;
            try
            {
                await DataManager.semaphoreNews.WaitAsync();

                output = await DataManager.LoadNewsData();
            }
            finally
            {
                DataManager.semaphoreNews.Release();
            }
            return output;
        }

        /// <summary>
        /// Writes the bytes over the current-language account file while holding semaphoreAccount,
        /// so GetAccountInfo cannot read the file mid-write. The cached account is left as it is,
        /// so GetAccountInfo keeps returning it for this file name until ForceAccountDataRefresh or
        /// ClearData clears it.
        /// </summary>
        public static async System.Threading.Tasks.Task SaveNewPrivateData(Byte[] data)
        {
            try
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "DataManager - SaveNewPrivateData - copy to internal storage started");
                await DataManager.semaphoreAccount.WaitAsync();
                await DataAccess.InternalStorage.InternalStorage.CopyTo(data, DataManager.LanguageManager.XmlPrivateDataFileName);
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "DataManager - SaveNewPrivateData - copy to internal storage finished");
            }
            finally
            {
                DataManager.semaphoreAccount.Release();
            }
        }

        /// <summary>
        /// Replaces the current-language schedule file under semaphoreData. The cached schedule is
        /// kept, so GetData serves the old schedule until ForceScheduleDataRefresh or ClearData
        /// sets the cache to null.
        /// </summary>
        public static async System.Threading.Tasks.Task SaveNewPublicData(Byte[] data)
        {
            try
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "DataManager - SaveNewPublicData - copy to internal storage started");
                await DataManager.semaphoreData.WaitAsync();
                await DataAccess.InternalStorage.InternalStorage.CopyTo(data, DataManager.LanguageManager.XmlDataFileName);
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, "DataManager - SaveNewPublicData - copy to internal storage finished");
            }
            finally
            {
                DataManager.semaphoreData.Release();
            }
        }

        /// <summary>
        /// Writes the news file for the current language; since GetNews has no cache, its next call
        /// reads the new content.
        /// </summary>
        public static async System.Threading.Tasks.Task SaveNewNews(Byte[] data)
        {
            try
            {
                await DataManager.semaphoreData.WaitAsync();
                await DataAccess.InternalStorage.InternalStorage.CopyTo(data, DataManager.LanguageManager.XmlNewsFileName);
            }
            finally
            {
                DataManager.semaphoreData.Release();
            }
        }

        /// <summary>
        /// Kept in device settings with a default of false. The setter is private and only
        /// CopyFilesToInternalStorage sets it, to true, after its copy has returned.
        /// </summary>
        public static bool DataInitialized
        {
            get
            {
                return Device.Instance.Settings.GetVariable(DataManager.DataInitializedKey, false);
            }
            private set
            {
                Device.Instance.Settings.SetVariable(value, DataManager.DataInitializedKey);
            }
        }

        /// <summary>
        /// Reads the whole file as text, wraps it in an in-memory stream and deserializes it as
        /// Schedule. Its only caller is GetData, while semaphoreData is held.
        /// </summary>
        private static async Task<Schedule> LoadData()
        {
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Loading public data from path - " + DataManager.LanguageManager.XmlDataFileName);
            using (Stream stream = await DataManager.GenerateStreamFromString(await Device.Instance.GetInternalFileManager(DataManager.LanguageManager.XmlDataFileName).ReadAllText()))
            {

                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Schedule));
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadData - Begin");
                Schedule output = (Schedule)serializer.Deserialize(stream);
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadData - End");
                return output;
            }
        }

        /// <summary>
        /// Clears the cache and deletes the account file of every configured language under
        /// semaphoreAccount, so afterwards neither the current nor the fallback file exists.
        /// accountDataFileName is left as it is, but CheckAccountCache is only reached while
        /// accountData is non-null.
        /// </summary>
        internal static async System.Threading.Tasks.Task DeleteAccountData()
        {
            try
            {
                await DataManager.semaphoreAccount.WaitAsync();
                DataManager.accountData = null;
                foreach (string file in DataManager.LanguageManager.AllPrivateDataFiles)
                {
                    AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(file);
                    if(fileManager.Exists())
                    {
                        await fileManager.Delete();
                    }
                }
            }
            finally
            {
                DataManager.semaphoreAccount.Release();
            }
        }

        /// <summary>
        /// Checks only the file, without the lock or the cache; the result can change after a
        /// language switch because the name is recomputed on every call.
        /// </summary>
        internal static bool AccountDataExists()
        {
            return Device.Instance.GetInternalFileManager(DataManager.LanguageManager.XmlPrivateDataFileName).Exists();
        }

        internal static bool LastAccountDataExists()
        {
            return Device.Instance.GetInternalFileManager(DataManager.LanguageManager.XmlLastPrivateDataFileName).Exists();
        }

        /// <summary>
        /// Only drops the cache, so the next GetData rebuilds the schedule from the file. Waiting
        /// for the lock lets a build that is already running finish first; that build is then
        /// discarded instead of overwriting this reset.
        /// </summary>
        public static async System.Threading.Tasks.Task ForceScheduleDataRefresh()
        {
            try
            {
                await DataManager.semaphoreData.WaitAsync();
                DataManager.scheduleData = null;
            }
            finally
            {
                DataManager.semaphoreData.Release();
            }
        }

        /// <summary>
        /// Wipes local storage and settings while holding both locks, schedule first and then
        /// account; the finally releases both. Deletion runs in two passes: subdirectories are
        /// removed recursively, then the root is listed again and the remaining files are deleted.
        /// The '.' prefix and 'logs' skips apply only to the directory pass, and the second pass
        /// has no name filter.
        /// </summary>
        internal static async System.Threading.Tasks.Task ClearData()
        {
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "DataManager.ClearData() - begin");

            try
            {
                await DataManager.semaphoreData.WaitAsync();
                await DataManager.semaphoreAccount.WaitAsync();
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "DataManager.ClearData() - semaphores locked");

                // An empty name gives the manager for the storage root; the null check covers the
                // case where none is returned.
                var rootDirectory = Device.Instance.GetInternalFileManager(string.Empty);
                if (rootDirectory != null)
                {
                    var files = await rootDirectory.DirectoryList();
                    if (files != null)
                    {
                        foreach (string file in files)
                        {
                            // Keeps the last path segment, e.g. 'a/b/logs' gives 'logs', so the
                            // checks below match on the entry's own name rather than its full
                            // path.
                            var pathParts = file.Split(Path.DirectorySeparatorChar);
                            var fileTitle = pathParts[pathParts.Length - 1];

                            if (fileTitle.StartsWith(".")) { continue; }
                            if (fileTitle == "logs") { continue; }

                            AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(file);
                            if (fileManager.ExistsDirectory())
                            {
                                try
                                {
                                    // Recursive delete; a permission failure is logged and the
                                    // loop moves on to the next entry.
                                    await fileManager.DeleteDirectory(true);
                                }
                                catch (UnauthorizedAccessException unauthorization)
                                {
                                    await ErrorLog.Instance.AddExceptionRecord(false, unauthorization);
                                }
                            }
                        }
                    }

                    // Listed again after the directory pass, so this loop only sees the entries
                    // that survived it.
                    var remainingFiles = await rootDirectory.DirectoryList();
                    if (remainingFiles != null)
                    {
                        foreach (string file in remainingFiles)
                        {
                            AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(file);
                            if (fileManager.Exists())
                            {
                                try
                                {
                                    await fileManager.Delete();
                                }
                                catch (UnauthorizedAccessException unauthorization)
                                {
                                    await ErrorLog.Instance.AddExceptionRecord(false, unauthorization);
                                }
                            }
                        }
                    }
                }
                // Reached even when some deletions failed with UnauthorizedAccessException, since
                // those are caught per entry; any other exception skips the settings reset and
                // both cache resets.
                Device.Instance.Settings.ClearSettings();
                DataManager.accountData = null;
                DataManager.scheduleData = null;
            }
            finally
            {
                DataManager.semaphoreData.Release();
                DataManager.semaphoreAccount.Release();
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "DataManager.ClearData() - semaphores released");
            }
        }

        /// <summary>
        /// Drops the cached account so that the next GetAccountInfo reads from file.
        /// accountDataFileName stays, but it is only compared while accountData is non-null.
        /// </summary>
        public static async System.Threading.Tasks.Task ForceAccountDataRefresh()
        {
            try
            {
                await DataManager.semaphoreData.WaitAsync();
                DataManager.accountData = null;
            }
            finally
            {
                DataManager.semaphoreData.Release();
            }
        }

        /// <summary>
        /// DataInitialized is set only after the copy returns. If the copy throws, the flag keeps
        /// its previous value and the lock is still released.
        /// </summary>
        public static async System.Threading.Tasks.Task CopyFilesToInternalStorage()
        {
            try
            {
                await DataManager.semaphoreData.WaitAsync();
                await DataAccess.InternalStorage.InternalStorage.CopyFilesToInternalStorage();
                DataManager.DataInitialized = true;
            }
            finally
            {
                DataManager.semaphoreData.Release();
            }
        }

        /// <summary>
        /// Logs the key configuration values and the selected filters, with one group per line in
        /// the form 'GroupType-Filter1,Filter2'. It is called from GetData after the cache is set.
        /// </summary>
        private static async Task LogData()
        {
            if (DataManager.scheduleData == null) { return; }

            XMLConfiguration configuration = DataManager.scheduleData.Configuration;
            string text =
                $"FestivalName:{configuration.FestivalName}, FestivalLink:{configuration.FestivalLink}, HomepageId:{configuration.HomepageId}, LoggedHomepageId:{configuration.LoggedHomepageId}, AccreditationBarCodeType:{configuration.AccreditationBarCodeType},\r\n" +
                "SelectedFilters:" + string.Join("\r\n", configuration.SelectedFilters.Select(x => $"{x.GroupType}-" + string.Join(",", x.FilterTypes.Select(y => y.ToString()))));
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, text, "XMLConfiguration", "DataManager.LogData");
        }

        /// <summary>
        /// Same read-and-deserialize path as LoadData, but for Account. Its caller, GetAccountInfo,
        /// holds semaphoreAccount and catches its exceptions.
        /// </summary>
        private static async Task<Account> LoadAccountData(string fileName)
        {
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Loading account data from path - " + fileName);
            using (Stream stream = await DataManager.GenerateStreamFromString(await Device.Instance.GetInternalFileManager(fileName).ReadAllText()))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Account));
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadAccountData - Begin");
                Account output = (Account)serializer.Deserialize(stream);
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadAccountData - End");
                return output;
            }
        }

        /// <summary>
        /// Maps web service NewsResult items to app News objects. Timestamps are converted to local
        /// time, and the null-conditional calls keep missing dates as null.
        /// </summary>
        private static async Task<List<News>> LoadNewsData()
        {
            string fileName = DataManager.LanguageManager.XmlNewsFileName;
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Loading news data from path - " + fileName);
            AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(fileName);
            if (fileManager.Exists() == false)
            {
                return null;
            }
            using (Stream stream = await DataManager.GenerateStreamFromString(await fileManager.ReadAllText()))
            {
                // The text is wrapped in a stream and read through a JsonTextReader. A JSON null
                // deserializes to null, which the check below turns into an empty list.
                Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadNewsData - Begin");
                List<DataAccess.WebService.Models.NewsResult> newsResult;
                using (StreamReader sr = new StreamReader(stream))
                {
                    using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(sr))
                    {
                        newsResult = serializer.Deserialize<List<DataAccess.WebService.Models.NewsResult>>(reader);
                    }
                }
                await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Deserialize - DataManager.LoadNewsData - End");
                List<News> newsList = new List<News>();
                if (newsResult != null)
                {
                    foreach (var item in newsResult)
                    {
                        newsList.Add(new News()
                        {
                            Id = item.ID,
                            Date = item.DateUpdate?.ToLocalTime(),
                            DatePublished = item.DatePublish?.ToLocalTime(),
                            Perex = item.Perex,
                            Title = item.DisplayName,
                            DocumentId = item.ID_Document,
                            DocumentHash = item.DocumentHash,
                            CustomPageId = item.ID_CustomPage
                        });
                    }
                }
                return newsList;
            }
        }

        /// <summary>
        /// Returns the cache tagged CurrentXmlFile when it came from the requested file. Returns it
        /// tagged LastXmlFile when the current-language file still does not exist and the cache
        /// came from the last-language file. Otherwise returns null so that the caller reloads.
        /// Example: the cache came from the en-US file, the language switched to 'de-DE' with no
        /// de-DE file, and the last code is 'en-US', so the second branch reuses the cache. Once a
        /// de-DE file is saved, that branch no longer matches.
        /// </summary>
        private static AccountInfo CheckAccountCache(AbsInternalFileManager fileManager, string fileName)
        {
            if (DataManager.accountDataFileName == fileName)
            {
                return new AccountInfo() { AccountData = DataManager.accountData, Source = AcountDataSource.CurrentXmlFile };
            }
            if (fileManager.Exists() == false && DataManager.accountDataFileName == DataManager.LanguageManager.XmlLastPrivateDataFileName)
            {
                return new AccountInfo() { AccountData = DataManager.accountData, Source = AcountDataSource.LastXmlFile };
            }
            return null;
        }

        /// <summary>
        /// Writes the text into a MemoryStream and flushes the writer so the bytes reach the
        /// stream. It then rewinds to position 0 so that deserializers read from the start.
        /// Disposing the writer would also close the returned stream, so the writer is left open.
        /// </summary>
        private static async Task<Stream> GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            await writer.WriteAsync(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Matches a device culture code to a configured language; languageCode must not be null. A
        /// two-letter code is compared with the language part of each configured code. A longer
        /// code first gets an exact match and then a match on the part before '-'. Example: 'de-AT'
        /// with only 'de-DE' configured fails the exact match, is shortened to 'de' and returns
        /// 'de-DE'. When nothing matches, an error is logged and null is returned.
        /// </summary>
        public static Language GetAppLanguage(string languageCode)
        {
            Language appLanguage = null;
            List<Language> languageList = BackendConfigurationFactory.GetLanguageList();
            if (languageCode.Length == 2)
            {
                appLanguage = DataManager.GetLanguageFromShortCode(languageCode, languageList);
            }
            else
            {
                appLanguage = DataManager.GetLanguageFromCompleteCultureInfo(languageCode, languageList);
                if (appLanguage == null)
                {
                    string shortLanguageCode = DataManager.GetLanguageShortCode(languageCode);
                    if (shortLanguageCode != null)
                    {
                        appLanguage = DataManager.GetLanguageFromShortCode(shortLanguageCode, languageList);
                    }
                }
            }
            if (appLanguage == null)
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, "Language not found");
            }
            return appLanguage;
        }

        private static Language GetLanguageFromCompleteCultureInfo(string languageCode, List<Language> languageList)
        {
            Language appLanguage = null;
            foreach (Language item in languageList)
            {
                if (item.Code == languageCode)
                {
                    appLanguage = item;
                    break;
                }
            }
            return appLanguage;
        }

        private static Language GetLanguageFromShortCode(string languageShortCode, List<Language> languageList)
        {
            Language appLanguage = null;
            foreach (Language item in languageList)
            {
                // Only the language part of each configured code is compared, so the first match
                // in list order wins; e.g. 'en' returns whichever of 'en-US' or 'en-GB' comes
                // first.
                if (DataManager.GetLanguageShortCode(item.Code) == languageShortCode)
                {
                    appLanguage = item;
                    break;
                }
            }
            return appLanguage;
        }

        /// <summary>
        /// Accepts only codes with exactly one '-': 'cs-CZ' gives 'cs', while 'zh-Hans-CN' (three
        /// parts) and 'cs' (no dash) log an error and return null.
        /// </summary>
        private static string GetLanguageShortCode(string cultureInfoCode)
        {
            if (cultureInfoCode.Contains("-") == false)
            {
                ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, "Language code: " + cultureInfoCode, "Unknown culture info format");
                return null;
            }
            string[] splitedCultureInfoLanguageCode = cultureInfoCode.Split(new char[] { '-' });
            if (splitedCultureInfoLanguageCode != null && splitedCultureInfoLanguageCode.Count() == 2)
            {
                return splitedCultureInfoLanguageCode[0];
            }
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, "Language code: " + cultureInfoCode, "Unknown language code format");
            return null;
        }

        /// <summary>
        /// Returns the first language flagged IsBase, or null when no language is flagged.
        /// </summary>
        public static Language GetAppDefaultLanguage()
        {
            return BackendConfigurationFactory.GetLanguageList().FirstOrDefault(x => x.IsBase);
        }
    }
}
