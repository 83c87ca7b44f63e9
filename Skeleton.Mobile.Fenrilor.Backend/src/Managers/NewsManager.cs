/*
 * Downloads festival news and per-news custom pages from the web service, stores them on the
 * device, and reads the stored page files back by id. CheckForUpdateNews and
 * CheckForUpdateNewsCustomPages ask the service for the news list. UpdateNews hands the downloaded
 * news payload to DataManager. UpdateNewsCustomPages downloads each listed page's zip, and
 * SaveNewsCustompages extracts it under newsCustomPages/{language}/id{id}. Settings keep separate
 * "last loaded" and "last checked" times for news and for custom pages. One static semaphore keeps
 * extraction and the page readers from overlapping, so a page is never read while its directory is
 * being replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Http.Files;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Files;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    /// <summary>
    /// Singleton: the constructor is private and the single object is created lazily on the first
    /// read of Instance.
    /// </summary>
    public class NewsManager : AbsManager
    {
        public static string newsCustomPagesFolder = "newsCustomPages";

        /// <summary>
        /// Initial count 1, so it works as an async mutex. Being static, it is shared by every
        /// caller of the extraction and read methods.
        /// </summary>
        private static SemaphoreSlim semaphoreNews = new SemaphoreSlim(1);

        public static NewsManager Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new NewsManager();
                }

                return instance;
            }
        }

        private static NewsManager instance = null;

        private NewsManager() : base()
        {
        }

        /// <summary>
        /// Root folder holding the extracted pages of every language; each page sits below it in a
        /// {language}/id{id} subfolder.
        /// </summary>
        public static string GetNewsBasePath()
        {
            return Device.Instance.GetInternalFileManager(NewsManager.newsCustomPagesFolder).AbsolutePath;
        }

        public async Task<bool> UpdateNews(Language lang, DateTime lastUpdateTime)
        {
            var webRepository = new FileWebRepository("");
            try
            {
                var festivalKey = BackendConfigurationFactory.FestivalKey;
                var baseURL = new FenrilorConfigurationFactory().AppWebServiceConfiguration.SelectedWebService.URL;
                // The Ticks value makes every request URL unique, so no cached older response is
                // returned.
                Byte[] data = await webRepository.GetFileFromUrl($"{baseURL}news?Key={festivalKey}&Lang={lang.Code}&Version={DateTime.Now.Ticks}", default(CancellationToken), 15000);
                // The last-loaded and last-checked times are written only after SaveNewNews
                // completes. Any exception skips both writes and the method returns false.
                await DataManager.SaveNewNews(data);

                SettingsManager.Instance.SaveLastLoadedNews(lastUpdateTime);
                SetNewsCheckedTime();

                return true;
            }
            catch (Exception error)
            {
                await HandleException(error, false);
                return false;
            }
        }

        public async Task<List<NewsResult>> CheckForUpdateNews(Language lang)
        {
            var dataRepository = new FestivalWebRepository();
            try
            {
                var festivalKey = BackendConfigurationFactory.FestivalKey;
                // Passes null as the date, where CheckForUpdateNewsCustomPages passes the last
                // loaded custom-page time.
                var result = await dataRepository.FestivalNews(festivalKey, null, lang);
                // The checked time is recorded only for an empty list. A non-empty list leaves it
                // to UpdateNews, which records it after a successful download. A null result is
                // returned as is, without recording anything.
                if(result != null && result.Count == 0)
                {
                    SetNewsCheckedTime();
                }
                return result;
            }
            catch (Exception error)
            {
                await HandleException(error, true);
                return null;
            }
        }

        internal void SetNewsCheckedTime()
        {
            SettingsManager.Instance.SaveLastCheckedNews(DateTime.Now);
        }

        internal void SetNewsCustomPagesCheckedTime()
        {
            SettingsManager.Instance.SaveLastCheckedNewsCustomPages(DateTime.Now);
        }

        public async Task<bool> UpdateNewsCustomPages(Language lang, List<NewsResult> newsResult)
        {
            var webRepository = new FileWebRepository("");
            try
            {
                // Tracks the newest DateUpdate across the list. For pages updated on the 3rd and
                // the 5th, the 5th is stored. An empty list stores DateTime.MinValue, and a null
                // DateUpdate never wins the comparison.
                DateTime lastUpdateTime = DateTime.MinValue;
                foreach (var news in newsResult)
                {
                    Byte[] data = await webRepository.GetFileFromUrl($"{news.Url}?Version={DateTime.Now.Ticks}", default(CancellationToken), 15000);
                    // Pages are fetched one at a time. If one fails, the rest are skipped and no
                    // settings are written, but pages extracted before it stay on disk.
                    await NewsManager.Instance.SaveNewsCustompages(lang, news.ID_CustomPage, data);

                    if(news.DateUpdate > lastUpdateTime)
                    {
                        lastUpdateTime = (DateTime)news.DateUpdate;
                    }
                }
                // These three settings writes run only after every page was downloaded and
                // extracted.
                SettingsManager.Instance.SaveLastLoadedNewsCustomPages(lastUpdateTime);
                SetNewsCustomPagesCheckedTime();
                SettingsManager.Instance.UpdateLastLanguageCode();

                return true;
            }
            catch (Exception error)
            {
                await HandleException(error, true);
                return false;
            }
        }

        public async Task<List<NewsResult>> CheckForUpdateNewsCustomPages(Language lang)
        {
            var dataRepository = new FestivalWebRepository();
            try
            {
                var festivalKey = BackendConfigurationFactory.FestivalKey;
                DateTime lastLoadedCustomPages = SettingsManager.Instance.LoadLastLoadedNewsCustomPages();
                var result = await dataRepository.FestivalNews(festivalKey, lastLoadedCustomPages, lang);
                if (result != null && result.Count == 0)
                {
                    SetNewsCustomPagesCheckedTime();
                }
                return result;
            }
            catch (Exception error)
            {
                await HandleException(error, true);
                return null;
            }
        }

        public async Task SaveNewsCustompages(Language lang, int id, byte[] data)
        {
            // Acquired before the try block, so the finally releases only a semaphore that was
            // actually taken.
            await semaphoreNews.WaitAsync();
            try
            {
                ZipArchive archive = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                // Zip directory entries have an empty Name, so this keeps only file entries. Their
                // folders come from each FullName.
                List<ZipArchiveEntry> fileEntries = archive.Entries.Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToList();

                string newsCustomPagePath = Path.Combine(NewsManager.newsCustomPagesFolder, lang.Code, $"id{id}");

                AbsInternalFileManager fileMan = Device.Instance.GetInternalFileManager(newsCustomPagePath);
                // Normalised to a full path ending in exactly one separator. Without the
                // separator, the prefix check below would also accept a sibling folder, e.g. id12
                // for root id1.
                string extractRoot = Path.GetFullPath(fileMan.AbsolutePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The whole old folder is removed first, so files missing from the new zip do not
                // remain.
                if (fileMan.ExistsDirectory())
                {
                    await fileMan.DeleteDirectory(true);
                    await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Info, $"NewsCustomPage ID = {lang}/id{id}", "Old directory deleted", false);
                }

                foreach (var file in fileEntries)
                {
                    string directory = Path.Combine(newsCustomPagePath, file.FullName);
                    AbsInternalFileManager entryFileMan = Device.Instance.GetInternalFileManager(directory);
                    string entryPath = Path.GetFullPath(entryFileMan.AbsolutePath);
                    // Skips any entry whose resolved path falls outside the page folder, such as a
                    // name containing ".." segments.
                    if (!entryPath.StartsWith(extractRoot, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    using (var memoryStream = new MemoryStream())
                    {
                        // The entry is buffered in memory because CreateAndWriteBytes takes a byte
                        // array.
                        file.Open().CopyTo(memoryStream);
                        await entryFileMan.CreateAndWriteBytes(memoryStream.ToArray());
                    }
                }

                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Info, $"NewsCustomPage ID = {lang.Code}/id{id}", "NewsCustomPage directory extracted and saved", false);
            }
            finally
            {
                semaphoreNews.Release();
            }
        }

        public async Task<string> GetNewsCustomPageText(int id)
        {
            try
            {
                // Waits so the read cannot overlap a SaveNewsCustompages call that is replacing
                // this folder.
                await semaphoreNews.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // The language comes from settings, not from a parameter, so the lookup follows
                // the currently chosen language. If the page HTML file is missing, an empty string
                // is returned.
                var fileMan = Device.Instance.GetInternalFileManager(Path.Combine(NewsManager.newsCustomPagesFolder, lang.Code, $"id{id}", $"{id}.html"));
                if (fileMan.Exists())
                {
                    return await fileMan.ReadAllText();
                }
                return string.Empty;
            }
            finally
            {
                semaphoreNews.Release();
            }
        }

        public async Task<string> GetNewsCustomPageLinks(int id)
        {
            try
            {
                await semaphoreNews.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // Same lookup as GetNewsCustomPageText, but for the page's blockAddresses.txt
                // file.
                var fileMan = Device.Instance.GetInternalFileManager(Path.Combine(NewsManager.newsCustomPagesFolder, lang.Code, $"id{id}", $"blockAddresses.txt"));
                if (fileMan.Exists())
                {
                    return await fileMan.ReadAllText();
                }
                return string.Empty;
            }
            finally
            {
                semaphoreNews.Release();
            }
        }

        public async Task<string> GetNewsCustomPageSearchText(int id)
        {
            try
            {
                await semaphoreNews.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // Same lookup, for the {id}.txt file holding the page's search text.
                var fileMan = Device.Instance.GetInternalFileManager(Path.Combine(NewsManager.newsCustomPagesFolder, lang.Code, $"id{id}", $"{id}.txt"));
                if (fileMan.Exists())
                {
                    return await fileMan.ReadAllText();
                }
                return string.Empty;
            }
            finally
            {
                semaphoreNews.Release();
            }
        }

        public async Task<string> GetNewsCustomPageBasePath(int id)
        {
            try
            {
                await semaphoreNews.WaitAsync();
                Language lang = SettingsManager.Instance.LoadLanguage();
                // The trailing "/" lets callers append relative resource names directly to the
                // returned folder path.
                return Device.Instance.GetInternalFileManager(Path.Combine(NewsManager.newsCustomPagesFolder, lang.Code, $"id{id}", "")).AbsolutePath + "/";
            }
            finally
            {
                semaphoreNews.Release();
            }
        }

        public async Task<byte[]> GetNewsPhoto(int documentId, string documentHash, int sizePx, CancellationToken token)
        {
            // A new CachingDocumentManager is built for each call, configured with the requested
            // pixel size.
            CachingDocumentManager cachingDocumentManager = new CachingDocumentManager(sizePx);
            return await cachingDocumentManager.GetNewsDocument(documentId, documentHash, token);
        }

        public int DefaultPictureSize
        {
            get
            {
                // 70 dp converted to pixels for the current display.
                return Device.Instance.DisplayMeasures.DpToPx(70);
            }
        }
    }
}
