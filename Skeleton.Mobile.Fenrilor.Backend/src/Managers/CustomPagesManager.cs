/*
 * Downloads zipped custom pages for one language, unpacks each into its own folder on device
 * storage, and reads back the page's HTML, plain text and link files. CheckForUpdateCustomPages
 * asks the web service for pages changed since the last saved timestamp. A caller can pass that
 * list to UpdateCustomPages, which downloads each archive, extracts it through SaveNewCustomPage,
 * and then saves the newest update date and the check time. One static semaphore covers extraction
 * and every method that reads from a page folder, so a reader never sees a folder while it is
 * being replaced. Reads use the language stored in settings, while writes use the language passed
 * in.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Http.Files;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class CustomPagesManager : AbsManager
    {
        #region Static Members

        public static string CustomPagesFolder = "custompages";
        /// <summary>
        /// A count of one makes this a lock shared by every caller; each method below that waits on
        /// it releases it in a finally block.
        /// </summary>
        static SemaphoreSlim semaphoreCustomPages = new SemaphoreSlim(1);

        #region Singleton

        static CustomPagesManager instance = null;
        public static CustomPagesManager Instance
        {
            get
            {
                // Created on first access to Instance.
                if (instance == null)
                {
                    instance = new CustomPagesManager();
                }
                return instance;
            }
        }

        private CustomPagesManager()
        {
        }

        #endregion

        #endregion

        #region DownloadCustomPages

        public static string GetCustomPageBasePath()
        {
            // Gives the root folder for all languages and page ids, without the language code or
            // id segments.
            return Device.Instance.GetInternalFileManager(CustomPagesFolder).AbsolutePath;
        }

        public async Task<bool> UpdateCustomPages(Language lang, List<CustomPageResult> customPagesResult)
        {
            // The repository is given an empty string; each request below passes the page's full
            // Url.
            FileWebRepository webRepository = new FileWebRepository("");
            try
            {
                // Tracks the newest DateUpdate seen. If the list is empty or every date is null,
                // it stays MinValue and that value is still saved.
                DateTime lastUpdateTime = DateTime.MinValue;
                foreach (CustomPageResult page in customPagesResult) //Download CustomPages
                {
                    // Appending the current ticks makes the requested URL differ on every call.
                    var data = await webRepository.GetFileFromUrl($"{page.Url}?Version={DateTime.Now.Ticks}", default(CancellationToken), 15000);
                    // Each page is saved before the next one downloads. If any page fails, control
                    // jumps to the catch, so earlier pages stay saved but none of the timestamps
                    // below are updated.
                    await SaveNewCustomPage(lang, page.ID, data);

                    if (page.DateUpdate != null && page.DateUpdate > lastUpdateTime)
                        lastUpdateTime = page.DateUpdate.Value;
                }

                // Reached only after every page downloaded and extracted.
                SettingsManager.Instance.SaveLastLoadedCustomPages(lastUpdateTime);
                SetCustomPagesCheckedTime();
                SettingsManager.Instance.UpdateLastLanguageCode();

                return true;
            }
            catch (Exception ex)
            {
                // Failures are reported through HandleException and turned into a false result
                // instead of being rethrown.
                await HandleException(ex, false);
                return false;
            }
        }

        public async Task SaveNewCustomPage(Language lang, int id, byte[] data)
        {
            try
            {
                await semaphoreCustomPages.WaitAsync();
                ZipArchive archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                // Entries with an empty Name are folder entries, so only file entries remain.
                var fileEntries = archive.Entries.Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToList();
                string customPagePath = Path.Combine(CustomPagesFolder, lang.Code, $"id{id.ToString()}");

                var internalFileManager = Device.Instance.GetInternalFileManager(customPagePath);
                // The root ends in exactly one separator so the prefix check below cannot match a
                // sibling folder: for root ".../id1/", an entry resolving to ".../id12/a" fails
                // because "id1/" is not a prefix of "id12/".
                string extractRoot = Path.GetFullPath(internalFileManager.AbsolutePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                // The old folder is removed first so files missing from the new archive do not
                // remain.
                if (internalFileManager.ExistsDirectory())
                {
                    await internalFileManager.DeleteDirectory(true);
                    await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Information, $"CustomPage ID = {lang.Code}/id{id}", $"Old directory deleted", false);
                }

                foreach (var entry in fileEntries)
                {
                    var newFilePath = Path.Combine(customPagePath, entry.FullName);
                    // GetFullPath resolves ".." segments. An entry such as "../id2/a.html" lands
                    // outside extractRoot and throws, which stops extraction after the old folder
                    // is already deleted.
                    var targetFullPath = Path.GetFullPath(Path.Combine(extractRoot, entry.FullName));
                    if (!targetFullPath.StartsWith(extractRoot, StringComparison.Ordinal))
                    {
                        throw new InvalidDataException($"Archive entry '{entry.FullName}' is outside the target directory.");
                    }

                    using (var stream = new MemoryStream())
                    {
                        // The entry is buffered in memory because CreateAndWriteBytes takes a
                        // whole byte array.
                        entry.Open().CopyTo(stream);
                        await Device.Instance.GetInternalFileManager(newFilePath).CreateAndWriteBytes(stream.ToArray());
                    }
                }
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Information, $"CustomPage ID = {lang.Code}/id{id}", $"CustomPage directory extracted and saved", false);
            }
            finally
            {
                semaphoreCustomPages.Release();
            }
        }

        public async Task<string> GetCustomPageText(int id)
        {
            try
            {
                await semaphoreCustomPages.WaitAsync();
                // Uses the language currently saved in settings, which may differ from the
                // language pages were last saved under.
                Language lang = SettingsManager.Instance.LoadLanguage();
                // For id 7 this reads custompages/<code>/id7/7.html. A missing file gives an empty
                // string, not an error.
                var file = Device.Instance.GetInternalFileManager(Path.Combine(CustomPagesFolder, lang.Code, $"id{id.ToString()}", $"{id.ToString()}.html"));
                if (file.Exists())
                {
                    return await file.ReadAllText();
                }
                else { return string.Empty; }
            }
            finally
            {
                semaphoreCustomPages.Release();
            }
        }

        public async Task<string> GetCustomPageLinks(int id)
        {
            try
            {
                await semaphoreCustomPages.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // Same page folder as above, with a fixed file name shared by every id.
                var file = Device.Instance.GetInternalFileManager(Path.Combine(CustomPagesFolder, lang.Code, $"id{id.ToString()}", $"blockAddresses.txt"));
                if (file.Exists())
                {
                    return await file.ReadAllText();
                }
                else { return string.Empty; }
            }
            finally
            {
                semaphoreCustomPages.Release();
            }
        }

        public async Task<string> GetCustomPagePlainText(int id)
        {
            try
            {
                await semaphoreCustomPages.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // Same layout as the HTML file, with a .txt extension.
                var file = Device.Instance.GetInternalFileManager(Path.Combine(CustomPagesFolder, lang.Code, $"id{id.ToString()}", $"{id.ToString()}.txt"));
                if (file.Exists())
                {
                    return await file.ReadAllText();
                }
                else { return string.Empty; }
            }
            finally
            {
                semaphoreCustomPages.Release();
            }
        }

        public async Task<string> GetCustomPageBasePath(int id)
        {
            try
            {
                await semaphoreCustomPages.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // The empty last segment keeps the id folder as the target, and the appended "/"
                // lets callers add relative file names directly.
                return Device.Instance.GetInternalFileManager(Path.Combine(CustomPagesFolder, lang.Code, $"id{id.ToString()}", "")).AbsolutePath + "/";
            }
            finally
            {
                semaphoreCustomPages.Release();
            }
        }

        /// <summary>
        /// Returns null on failure, an empty list when nothing changed, or the pages to download.
        /// </summary>
        public async Task<List<CustomPageResult>> CheckForUpdateCustomPages(Language lang)
        {
            FestivalWebRepository repository = new FestivalWebRepository();
            try
            {
                var festivalKey = BackendConfigurationFactory.FestivalKey;
                DateTime lastLoadedFestivalCustomPages = SettingsManager.Instance.LoadLastLoadedCustomPages();
                var customPages = await repository.FestivalCustomPages(festivalKey, lastLoadedFestivalCustomPages, lang);

                // The check time is saved here only when the service reports no changes. When
                // there are changes, UpdateCustomPages saves it after downloading. A null result
                // saves nothing.
                if (customPages != null && customPages.Count == 0)
                {
                    SetCustomPagesCheckedTime();
                }

                return customPages;
            }
            catch (Exception ex)
            {
                await HandleException(ex, false);
                return null;
            }
        }

        internal void SetCustomPagesCheckedTime()
        {
            // Stores local time.
            SettingsManager.Instance.SaveLastCheckedCustomPages(DateTime.Now);
        }

        #endregion
    }
}
