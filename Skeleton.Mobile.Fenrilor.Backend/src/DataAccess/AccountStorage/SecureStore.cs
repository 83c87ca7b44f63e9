/*
 * Stores push tokens, festival login credentials and an Eventive user record in Xamarin.Essentials
 * SecureStorage, and keeps one upload flag in the device settings. Push tokens use keys built from
 * NotificationKeyPrefix. Credentials are a single JSON array of SecureStorageAccount stored under
 * the bare FestivalKey. Single values go through GetValueByKey and SetValueByKey, which log
 * storage exceptions instead of throwing.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.AccountStorage
{
    public static class SecureStore
    {
        /// <summary>
        /// The festival key is part of the prefix so each festival's token entries stay separate;
        /// being static readonly, the prefix is built once, when the class is initialized.
        /// </summary>
        private static readonly string NotificationKeyPrefix = BackendConfigurationFactory.FestivalKey + ".Notification.";
        private const string TokenKey = "PushToken";
        private const string OldTokenKey = "OldPushToken";
        private const string OldTokenUploadedKey = "PushOldTokenUploaded";

        /// <summary>
        /// The current token moves into the old slot only when it is non-empty and the uploaded
        /// flag is true, and the flag then drops to false. Example: stored A with flag true,
        /// SavePushToken(B) gives old A, current B, flag false; SavePushToken(C) before any upload
        /// keeps old A and sets current C, so B is never kept as old.
        /// </summary>
        public static async Task SavePushToken(string token)
        {
            string oldToken = await GetValueByKey(SecureStore.NotificationKeyPrefix + TokenKey);
            var oldTokenUploaded = Device.Instance.Settings.GetVariable(NotificationKeyPrefix + OldTokenUploadedKey, true);

            if (!string.IsNullOrEmpty(oldToken) && oldTokenUploaded)
            {
                await SetValueByKey(NotificationKeyPrefix + OldTokenKey, oldToken);
                Device.Instance.Settings.SetVariable(false, NotificationKeyPrefix + OldTokenUploadedKey);
            }

            await SetValueByKey(NotificationKeyPrefix + TokenKey, token);
        }

        public static async Task<string> LoadPushToken()
        {
            return await GetValueByKey(SecureStore.NotificationKeyPrefix + TokenKey);
        }

        public static async Task<string> LoadOldPushToken()
        {
            return await GetValueByKey(SecureStore.NotificationKeyPrefix + OldTokenKey);
        }

        /// <summary>
        /// Passing true lets the next SavePushToken rotate the token again; false keeps the present
        /// old token in place.
        /// </summary>
        public static void OldPushTokenUploaded(bool success)
        {
            Device.Instance.Settings.SetVariable(success, SecureStore.NotificationKeyPrefix + OldTokenUploadedKey);
        }

        /// <summary>
        /// A blank or whitespace-only user name or password is ignored without error. Otherwise
        /// every entry with the same user name is removed before the new one is appended, so that
        /// name then appears exactly once, at the end of the array.
        /// </summary>
        public static async Task SaveCredentials(string userName, string password)
        {
            if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password))
            {
                SecureStorageAccount account = new SecureStorageAccount { Username = userName };
                account.Properties.Add("Password", password);

                List<SecureStorageAccount> accounts = await FindAccountsForServiceAsync(BackendConfigurationFactory.FestivalKey);
                accounts.RemoveAll(a => { return a.Username == account.Username; });
                accounts.Add(account);

                var json = JsonConvert.SerializeObject(accounts);
                await SecureStorage.SetAsync(BackendConfigurationFactory.FestivalKey, json);
            }
        }

        /// <summary>
        /// The key is overwritten with an empty array rather than removed, so both loaders then
        /// return null.
        /// </summary>
        public static async Task DeleteCredentials()
        {
            List<SecureStorageAccount> accounts = await FindAccountsForServiceAsync(BackendConfigurationFactory.FestivalKey);
            accounts.Clear();

            var json = JsonConvert.SerializeObject(accounts);
            await SecureStorage.SetAsync(BackendConfigurationFactory.FestivalKey, json);
        }

        /// <summary>
        /// Both loaders use the first account in the array, which with several saved users is the
        /// earliest surviving entry, not the one saved last.
        /// </summary>
        public static async Task<string> LoadUserName()
        {
            SecureStorageAccount account = (await FindAccountsForServiceAsync(BackendConfigurationFactory.FestivalKey)).FirstOrDefault();
            return account?.Username;
        }

        public static async Task<string> LoadPassword()
        {
            SecureStorageAccount account = (await FindAccountsForServiceAsync(BackendConfigurationFactory.FestivalKey)).FirstOrDefault();
            return account?.Properties["Password"];
        }

        static readonly string EventiveTokenKey = BackendConfigurationFactory.FestivalKey + ".EventiveToken";
        public static async Task SaveEventiveUser(EventiveUser user)
        {
            await SetValueByKey(EventiveTokenKey, JsonConvert.SerializeObject(user));
        }

        /// <summary>
        /// SecureStorage.Remove is synchronous here, so failures go to the non-awaited
        /// StartAddExceptionRecord and the method returns normally.
        /// </summary>
        public static void DeleteEventiveUser()
        {
            try
            {
                SecureStorage.Remove(EventiveTokenKey);
            }
            catch(System.Exception exc)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, exc);
            }
        }

        /// <summary>
        /// Returns null when the value is missing, blank, unreadable or not valid EventiveUser
        /// JSON.
        /// </summary>
        public static async Task<EventiveUser> LoadEventiveUser()
        {
            try
            {
                var value = await GetValueByKey(EventiveTokenKey);
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return JsonConvert.DeserializeObject<EventiveUser>(value);
                }
            }
            catch (System.Exception exc)
            {
                await ErrorLog.Instance.AddExceptionRecord(true, exc);
            }

            return null;
        }

        /// <summary>
        /// Exceptions become string.Empty, so callers cannot tell a failed read from a blank value;
        /// a key that was never written gives null.
        /// </summary>
        private static async Task<string> GetValueByKey(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (System.Exception exc)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, exc);
                return string.Empty;
            }
        }

        private static async Task SetValueByKey(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (System.Exception exc)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, exc);
            }
        }

        /// <summary>
        /// Corrupt JSON is logged and read as an empty list, so a following SaveCredentials keeps
        /// only the new account. GetAsync sits outside the try, so read failures reach the caller.
        /// </summary>
        private static async Task<List<SecureStorageAccount>> FindAccountsForServiceAsync(string serviceId)
        {
            var json = await SecureStorage.GetAsync(serviceId);

            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    return JsonConvert.DeserializeObject<List<SecureStorageAccount>>(json);
                }
                catch (System.Exception exc)
                {
                    ErrorLog.Instance.StartAddExceptionRecord(true, exc);
                }
            }

            return new List<SecureStorageAccount>();
        }
    }
}
