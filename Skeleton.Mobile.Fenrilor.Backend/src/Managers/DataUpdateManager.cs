/*
 * Downloads the app's private account data and public schedule data as XML, checks that each
 * payload deserializes into its model type, and stores it through DataManager. Each successful
 * download also records in SettingsManager the update time passed in and the moment of the check.
 * Failures are logged and reported as false rather than thrown. CheckForUpdatePublicData asks the
 * festival web service whether public data changed, and UpdatePublicData then fetches it. A single
 * shared instance is reached through Instance.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Data.Http;
using Skeleton.Mobile.Framework.Data.Http.Files;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Error.Log;

using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class DataUpdateManager : AbsManager
    {
        private DataUpdateManager()
        {
        }

        private static DataUpdateManager instance = null;
        public static DataUpdateManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataUpdateManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Raised only after new public data has passed validation and been saved.
        /// </summary>
        public event EventHandler PublicDataUpdated;

        public async Task<bool> UpdatePrivateData(string url, DateTime lastUpdateTime)
        {
            FileWebRepository fileRepository = new FileWebRepository("");

            try
            {
                // The url must already carry a query string, because the version is appended with
                // '&'. The tick count makes each request URL differ.
                var data = await fileRepository.GetFileFromUrl(url + $"&Version={DateTime.Now.Ticks}", new System.Threading.CancellationToken(), 15000);
                // Deserializing as Account rejects non-XML or truncated responses before they
                // replace the stored private data.
                if (await IsXmlValid<Models.Account>(data))
                {
                    // Data is saved before any timestamps, so a failed save leaves the settings
                    // untouched through the catch path.
                    await DataManager.SaveNewPrivateData(data);
                    SettingsManager.Instance.SaveLastLoadedPrivateData(lastUpdateTime);
                    SetPrivateCheckedTime();
                    SettingsManager.Instance.UpdateLastLanguageCode();
                    return true;
                }
                else
                {
                    // The rejected response is logged as text.
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Error, BytesToStringConverted(data), "UpdatePrivateData failed");
                    return false;
                }
            }
            catch (Exception e)
            {
                await HandleException(e);
                return false;
            }
        }

        public async Task<bool> UpdatePublicData(string url, DateTime lastUpdateTime)
        {
            FileWebRepository fileRepository = new FileWebRepository("");

            try
            {
                // Unlike the private URL, this url must have no query string, since the version
                // starts one with '?'.
                var data = await fileRepository.GetFileFromUrl(url + $"?Version={DateTime.Now.Ticks}", new System.Threading.CancellationToken(), 15000);
                if (await IsXmlValid<Models.Schedule>(data))
                {
                    await DataManager.SaveNewPublicData(data);
                    SettingsManager.Instance.SaveLastLoadedPublicData(lastUpdateTime);
                    SetPublicCheckedTime();
                    PublicDataUpdated?.Invoke(this, EventArgs.Empty);
                    return true;
                }
                else
                {
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Error, BytesToStringConverted(data), "UpdatePublicData failed");
                    return false;
                }
            }
            catch (Exception e)
            {
                await HandleException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when data deserializes into T; the object itself is discarded. Any
        /// exception, including one from empty or null input, yields false.
        /// </summary>
        private static async Task<bool> IsXmlValid<T>(byte[] data)
        {
            try
            {
                using (MemoryStream memoryStream = new MemoryStream(data))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Type:T", "IsXmlValid - Begin");
                    _ = (T)serializer.Deserialize(memoryStream);
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "Type:T", "IsXmlValid - End");
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Decodes with StreamReader's default UTF-8 handling, which honors a byte order mark if
        /// one is present.
        /// </summary>
        private static string BytesToStringConverted(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public async Task<WSResult> CheckForUpdatePublicData()
        {
            DataAccess.WebService.FestivalWebRepository festivalRepository = new DataAccess.WebService.FestivalWebRepository();

            try
            {
                WSResult result = await festivalRepository.FestivalPublic();
                // Only an unchanged result marks the check time here. When IsChange is true,
                // UpdatePublicData sets the time after a successful download. A null result is
                // returned as is.
                if (result != null && result.IsChange == false)
                {
                    SetPublicCheckedTime();
                }
                return result;
            }
            catch (Exception e)
            {
                await HandleException(e);
                // Null tells callers the check itself failed, which is different from a result
                // saying nothing changed.
                return null;
            }
        }

        /// <summary>
        /// Saves the local time of the last check, separate from the load time that
        /// UpdatePublicData saves from its lastUpdateTime argument.
        /// </summary>
        internal void SetPublicCheckedTime()
        {
            SettingsManager.Instance.SaveLastCheckedPublicData(DateTime.Now);
        }

        internal void SetPrivateCheckedTime()
        {
            SettingsManager.Instance.SaveLastCheckedPrivateData(DateTime.Now);
        }
    }
}
