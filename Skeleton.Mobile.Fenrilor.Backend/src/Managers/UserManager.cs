/*
 * Manages the app's signed-in user: it logs in online with stored or OAuth-derived credentials,
 * falls back to cached account data when that fails, and builds CurrentUser from account info.
 * TryPermanentLogin and the OAuth Login both go through the private Login, which updates private
 * data, stores credentials if none are stored yet, refreshes account data and then calls LoadUser.
 * LoadUser builds the user, refreshes schedule data and raises LoginChanged; Logout undoes this
 * and raises the event again. The device-registration methods store push tokens and subscribe or
 * unsubscribe them, and the two RegisterDevice overloads share one semaphore so only one runs at a
 * time.
 */
using Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.AppModels;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.AccountStorage;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.FenrilorWebService;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.SF.Notification;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class UserManager : AbsManager
    {
        static UserManager instance;
        /// <summary>
        /// Created lazily on first access; the constructor is private, so this property is the only
        /// way to get an instance.
        /// </summary>
        public static UserManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserManager();
                }

                return instance;
            }

        }

        /// <summary>
        /// Initial count 1, so it acts as a mutex around saving the token, unsubscribing and
        /// subscribing in the RegisterDevice overloads.
        /// </summary>
        SemaphoreSlim tokenRegistrationSemaphore;

        UserManager()
        {
            tokenRegistrationSemaphore = new SemaphoreSlim(1);
        }

        /// <summary>
        /// Raised with EventArgs.Empty at the end of LoadUser and in Logout. Setting CurrentUser
        /// directly does not raise it.
        /// </summary>
        public event EventHandler LoginChanged;

        /// <summary>
        /// True only when both values are non-empty; a saved login with an empty password hash
        /// gives false.
        /// </summary>
        public async Task<bool> IsAccountSaved()
        {
            var login = await SecureStore.LoadUserName();
            var passwordHash = await SecureStore.LoadPassword();
            return (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(passwordHash));
        }

        /// <summary>
        /// Makes no login request. The user is loaded only when credentials are saved and either
        /// current or last account data exists. An exception from LoadUser propagates and skips the
        /// eventive step.
        /// </summary>
        public async Task TryOfflinePermanentLogin()
        {
            if (await IsAccountSaved())
            {
                if (DataManager.AccountDataExists() || DataManager.LastAccountDataExists())
                {
                    await LoadUser();
                }
            }

            await TryOfflineEventiveLogin();
        }

        /// <summary>
        /// CurrentEventiveUser is only overwritten when a stored user exists; a null result keeps
        /// any earlier value.
        /// </summary>
        public async Task TryOfflineEventiveLogin()
        {
            var eventiveUser = await SecureStore.LoadEventiveUser();
            if (eventiveUser != null)
            {
                CurrentEventiveUser = eventiveUser;
            }
        }

        /// <summary>
        /// Tries the online login first, then current account data, then last account data, which
        /// also sets LoadedOldData. Without stored credentials, or when all three fail, the result
        /// is returned as constructed. The private Login catches its own exceptions, so a network
        /// failure still reaches the fallbacks.
        /// </summary>
        public async Task<LoginResult> TryPermanentLogin(bool showErrors)
        {
            var result = new LoginResult();

            var login = await SecureStore.LoadUserName();
            var passwordHash = await SecureStore.LoadPassword();
            if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(passwordHash))
            {
                var loginResult = await Login(login, passwordHash, showErrors);
                if (loginResult.LoginSuccess)
                {
                    result.DataUpdated = loginResult.DataUpdated;
                    result.LoginSuccess = true;
                }
                else if (DataManager.AccountDataExists())
                {
                    await LoadUser();
                    result.LoginSuccess = true;
                }
                else if (DataManager.LastAccountDataExists())
                {
                    await LoadUser();
                    result.LoginSuccess = true;
                    result.LoadedOldData = true;
                }
            }

            return result;
        }

        /// <summary>
        /// From TryPermanentLogin, password is the stored hash; from the OAuth path, it is the
        /// account's SkeletonPassword.
        /// </summary>
        async Task<LoginResult> Login(string login, string password, bool showErrors)
        {
            var skeletonWebRepository = new UserWebRepository();
            var loginResult = new LoginResult();

            try
            {
                var result = await skeletonWebRepository.FestivalUserLogin(login, password, SettingsManager.Instance.LoadLanguage());

                // A null Code means success. Any other code is turned into a
                // ServiceUnavailableException, which the catch below passes to HandleException, so
                // callers get LoginSuccess false instead of an exception.
                if (result.Code is null)
                {
                    var dataUpdateManager = DataUpdateManager.Instance;

                    // Private data is downloaded only when the server reports a change and gives a
                    // date. Otherwise only the check time is recorded.
                    if (result.IsChange && result.Date.HasValue)
                        loginResult.DataUpdated = await dataUpdateManager.UpdatePrivateData(result.Url, result.Date.Value);
                    else
                        dataUpdateManager.SetPrivateCheckedTime();

                    var savedLogin = await SecureStore.LoadUserName();
                    var savedPassword = await SecureStore.LoadPassword();
                    // Saves only when either stored value is missing; an existing stored pair is
                    // never overwritten here.
                    if (string.IsNullOrEmpty(savedLogin) || string.IsNullOrEmpty(savedPassword))
                        await SecureStore.SaveCredentials(login, password);

                    await DataManager.ForceAccountDataRefresh(); // pro staženi aktuálních dat uživatele pro CurrentUser

                    // If LoadUser throws its WarningException because account data is missing, it
                    // is handled by the same catch and LoginSuccess stays false.
                    await LoadUser();
                    loginResult.LoginSuccess = true;
                }
                else
                {
                    throw new ServiceUnavailableException($"{result.Code} - {result.Message}");
                }
            }
            catch (Exception e)
            {
                await HandleException(e, showErrors);
            }

            return loginResult;
        }

        /// <summary>
        /// Returns null when the repository gives no account or when any exception is caught, so
        /// callers must check for null. Otherwise it returns the result of the credential login.
        /// </summary>
        public async Task<LoginResult> Login(OAuthLoginResult loginData, bool showErrorDialog = true)
        {
            LoginResult result = null;
            var fenrilorRepository = new LoginWebRepository();
            var skeletonWebRepository = new UserWebRepository();

            try
            {
                if (loginData.CurrentServiceType == OAuthLoginResult.ServiceType.Apple)
                {
                    // For Apple sign-in, the token is first exchanged through the login
                    // repository, and the returned value replaces loginData.Token.
                    loginData.Token = await fenrilorRepository.GetJWToken(loginData.Token);
                }

                var account = await skeletonWebRepository.GetSkeletonPassword(loginData, SettingsManager.Instance.LoadLanguage());

                if (account != null)
                {
                    result = await Login(account.Login, account.SkeletonPassword, showErrorDialog);
                }
            }
            catch (Exception ex)
            {
                await HandleException(ex, showErrorDialog);
            }

            return result;
        }

        /// <summary>
        /// Deletes the cached account data before rebuilding the user, and returns the source that
        /// LoadUser reports.
        /// </summary>
        public async Task<AcountDataSource> TryChangeLanguageData()
        {
            await DataManager.DeleteAccountData();

            return await LoadUser();
        }

        /// <summary>
        /// Throws a WarningException with the login-failed resources when there is no account data.
        /// The photo is fetched only when one is set, otherwise it is null. Schedule data is
        /// refreshed before LoginChanged is raised.
        /// </summary>
        async Task<AcountDataSource> LoadUser()
        {
            var account = await DataManager.GetAccountInfo();
            if (account.AccountData == null)
                throw new WarningException(new Warning() { TitleResource = "Backend_LoginFailedTitle", DisplayNameResource = "Backend_LoginFailedMessage" });

            var manager = new DocumentManager();
            var photo = (account.AccountData.Photo != null) ?
                await manager.GetDocument(account.AccountData.Photo, DocumentSize.Normal, CancellationToken.None) : null;

            CurrentUser = new User()
            {
                Id = account.AccountData.Id,
                Login = account.AccountData.Login,
                FirstName = account.AccountData.FirstName,
                Lastname = account.AccountData.LastName,
                Photo = photo,
                TicketingBadgeID = account.AccountData.TicketingBadgeID,
                Permissions = account.AccountData.Permissions
            };

            await DataManager.ForceScheduleDataRefresh();
            LoginChanged?.Invoke(this, EventArgs.Empty);

            return account.Source;
        }

        /// <summary>
        /// Stores the new token and then subscribes it, all while holding the registration
        /// semaphore.
        /// </summary>
        public async Task RegisterDevice(string token, CancellationToken cancellationToken)
        {
            try
            {
                await tokenRegistrationSemaphore.WaitAsync();
                await SecureStore.SavePushToken(token);
                await RegisterDeviceInternal(cancellationToken);
            }
            finally
            {
                tokenRegistrationSemaphore.Release();
            }
        }

        /// <summary>
        /// Registers the device again with a token the push service has renewed.
        /// </summary>
        public async Task RefreshDeviceRegistration(string token, CancellationToken cancellationToken)
        {
            await RegisterDevice(token, cancellationToken);
        }

        /// <summary>
        /// bez ohledu na předchozí stav se zařízení převaruje k aktuálnímu jazyku
        /// </summary>
        public async Task RegisterDevice(CancellationToken cancellationToken)
        {
            try
            {
                await tokenRegistrationSemaphore.WaitAsync();
                await UnregisterDevice(cancellationToken); // je potřeba mít jistotu, že SecureStore.OldPushToken je vyplněný novým tokenem 
                await RegisterDeviceInternal(cancellationToken);
            }
            finally
            {
                tokenRegistrationSemaphore.Release();
            }
        }

        /// <summary>
        /// Does not take the semaphore itself; RegisterDevice(CancellationToken) calls it while
        /// holding it. It sends one unsubscribe per configured language, so three languages give
        /// three calls. A null or empty token sends nothing and only writes an error log record.
        /// </summary>
        public async Task UnregisterDevice(CancellationToken cancellationToken)
        {
            var token = await SecureStore.LoadPushToken();
            if (!string.IsNullOrEmpty(token))
            {
                var skeletonManager = new SkeletonDeviceTokenManager(new FenrilorConfigurationFactory());
                var languages = BackendConfigurationFactory.GetLanguageList(); // je potřeba odeslat zrušení notifikací pro všechny jazyky, nejen pro aktuální
                var language = SettingsManager.Instance.LoadLanguage();
                // Built the same way as in RegisterDeviceInternal, so unsubscribe and subscribe
                // use the same app id.
                var appId = $"Fenrilor_{BackendConfigurationFactory.NotificationClientId}";
                foreach (var lang in languages)
                {
                    await skeletonManager.UnsubscribeDevice(lang.Code, token, appId, cancellationToken);
                }
            }
            else
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Device wasn't unregistred because DeviceID was null");
            }
        }

        /// <summary>
        /// Subscribes the stored token for the current language, passing the old token so the
        /// service can replace it. The subscribe result is handed to
        /// SecureStore.OldPushTokenUploaded, and that call is not awaited.
        /// </summary>
        async Task RegisterDeviceInternal(CancellationToken cancellationToken)
        {
            var oldToken = await SecureStore.LoadOldPushToken();
            // An empty stored old token becomes null, so "" is sent as no old token at all.
            oldToken = oldToken == string.Empty ? null : oldToken;
            var token = await SecureStore.LoadPushToken();
            var skeletonManager = new SkeletonDeviceTokenManager(new FenrilorConfigurationFactory());
            var language = SettingsManager.Instance.LoadLanguage();
            var appId = $"Fenrilor_{BackendConfigurationFactory.NotificationClientId}";
            // The language code is logged under the UserId label.
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, $"AppId - {appId}\r\nUserId={language.Code}\r\nToken - {token}\r\nOld token - {oldToken}", "Register push notifications via SkeletonDeviceTokenManager");
            var result = await skeletonManager.SubscribeDevice(appId, Device.Instance.CurrentDeviceManager.PushNotificationFirebaseId,
                language.Code, token, cancellationToken, oldToken);
            SecureStore.OldPushTokenUploaded(result);
        }

        /// <summary>
        /// Clears the user, credentials and account data, refreshes schedule data, and resets both
        /// private-data timestamps to DateTime.MinValue before raising LoginChanged.
        /// CurrentEventiveUser is not cleared here.
        /// </summary>
        public async Task Logout()
        {
            CurrentUser = null;
            await SecureStore.DeleteCredentials();
            await DataManager.DeleteAccountData();
            await DataManager.ForceScheduleDataRefresh();
            var settings = SettingsManager.Instance;
            settings.SaveLastCheckedPrivateData(DateTime.MinValue);
            settings.SaveLastLoadedPrivateData(DateTime.MinValue);
            LoginChanged?.Invoke(this, EventArgs.Empty);
            await ErrorLog.Instance.AddRecord(ErrorTypes.Info, "User has logged out.");
        }

        /// <summary>
        /// Derived only from CurrentUser; the public setter on CurrentUser changes it without
        /// raising LoginChanged.
        /// </summary>
        public bool IsLoggedIn => CurrentUser != null;
        public User CurrentUser { get; set; }

        /// <summary>
        /// Independent of CurrentUser; it is set only through TryOfflineEventiveLogin or the public
        /// setter.
        /// </summary>
        public bool IsEventiveLoggedIn => CurrentEventiveUser != null;
        public EventiveUser CurrentEventiveUser { get; set; }
    }
}
