/*
 * Runs UserManager logins inside ManagerAssistant scopes and then applies the follow-up steps. It
 * redirects to the home page on request and warns when old offline data was loaded. When the login
 * changed data, it refreshes notifications and account screenings. Interactive Login calls are
 * serialized by a semaphore, report to analytics, and reject a second login once a user is signed
 * in.
 */
using Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    internal class LoginAssistant
    {
        /// <summary>
        /// The assistant shows the "Login_Loading" text on the given view model and handles errors
        /// during the attempt. showErrors goes both to the assistant and to TryPermanentLogin.
        /// </summary>
        public static async Task<LoginResult> PermanentLoginForResult(bool showErrors, BackgroundViewModel viewModel, bool backgroundWorking)
        {
            using (new ManagerAssistant(viewModel, UserManager.Instance, "Login_Loading".LocalizeResx(), backgroundWorking, false, showErrors))
            {
                return await UserManager.Instance.TryPermanentLogin(showErrors);
            }
        }

        /// <summary>
        /// Same wrapping as PermanentLoginForResult, but it calls the offline login and returns no
        /// result.
        /// </summary>
        public static async Task PermanentOfflineLogin(bool showErrors, BackgroundViewModel viewModel, bool backgroundWorking)
        {
            using (new ManagerAssistant(viewModel, UserManager.Instance, "Login_Loading".LocalizeResx(), backgroundWorking, false, showErrors))
            {
                await UserManager.Instance.TryOfflinePermanentLogin();
            }
        }

        public static async Task PermanentLogin(bool showErrors, BackgroundViewModel viewModel, bool backgroundWorking, bool redirection = false)
        {
            var loginResult = await PermanentLoginForResult(showErrors, viewModel, backgroundWorking);

            // The redirect and the old-data dialog apply only to a successful login.
            if (loginResult.LoginSuccess)
            {
                if (redirection)
                    Redirect();
                if(loginResult.LoadedOldData)
                    Framework.Device.Device.Instance.Dialogs.ShowDialog("Login_LanguageDialogTitle".LocalizeResx(), "Login_LanguageDialogOfflineLastSaved".LocalizeResx());
            }

            // This check is separate from LoginSuccess, so the refreshes follow any result that
            // reports updated data.
            if (loginResult.DataUpdated)
            {
                await NotificationFactory.RefreshNotifications();
                await AccountPermissionsAssistant.RefreshAccountScreenings();
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it: the redirect runs alongside whatever
        /// the caller does next, such as the dialog or the refreshes. It expects the main page to
        /// be a RootPage.
        /// </summary>
        private static async void Redirect()
        {
            await (Application.Current.MainPage as RootPage).RedirectToHomePage();
        }

        /// <summary>
        /// Capacity one, so only one Login runs at a time. A concurrent second call waits, then
        /// finds IsLoggedIn true, logs an alert and returns false.
        /// </summary>
        private static SemaphoreSlim loginSemaphore = new SemaphoreSlim(1);

        public static async Task<bool> Login(Backend.Models.OAuthLoginResult data, BackgroundViewModel viewModel, string loginType, bool redirection = false)
        {
            bool result;

            await loginSemaphore.WaitAsync();

            try
            {
                if (!UserManager.Instance.IsLoggedIn)
                {
                    LoginResult loginResult = null;
                    // The validation assistant replaces validation errors with a dialog that
                    // offers the visitor page. The error texts are set before the login call so
                    // they apply to its failures.
                    using (ManagerAssistant assistant = new LoginValidationManagerAssistant(viewModel, UserManager.Instance, string.Empty, false))
                    {
                        assistant.AuthenticationErrorMessage = "Login_Error".LocalizeResx();
                        assistant.AuthenticationErrorTitle = "Login_ErrorTitle".LocalizeResx();
                        assistant.ServerUnavailableTitle = "Login_ErrorTitle".LocalizeResx();
                        loginResult = await UserManager.Instance.Login(data, true);
                    }

                    // A null result counts as a failed login and skips analytics and refreshes.
                    if (loginResult != null)
                    {
                        var analytics = DependencyService.Get<IFirebaseAnalyticsService>();

                        if (loginResult.LoginSuccess)
                        {
                            // The user id is set before the Login event is logged, so the event is
                            // tied to that user.
                            if (UserManager.Instance?.CurrentUser != null && analytics != null)
                                analytics.SetUserId(UserManager.Instance.CurrentUser.Id.ToString());

                            if (analytics != null)
                                analytics.LogEvent("Login", FirebaseAnalyticsParameterName.LoginType, loginType);

                            if (redirection)
                            {
                                Redirect();
                            }
                        }

                        if (loginResult.DataUpdated)
                        {
                            await NotificationFactory.RefreshNotifications();
                            await AccountPermissionsAssistant.RefreshAccountScreenings();
                        }

                        result = loginResult.LoginSuccess;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Alert, $"User is already logged in", false);
                    result = false;
                }
            }
            finally
            {
                // The release sits in finally, so an exception during login cannot leave the
                // semaphore held and block every later Login.
                loginSemaphore.Release();
            }

            return result;
        }
    }
}
