/*
 * Runs three sign-in paths for a login screen. Facebook and Google go through platform services
 * resolved from DependencyService, and Fenrilor reads a code from a URL's query text. Each path
 * builds an OAuthLoginResult with a service type and token, passes it with this view model to
 * LoginAssistant.Login, and returns that result. Both social paths stop with a dialog and return
 * false when social login is disabled. They also sign out of the provider once the backend login
 * has finished, whatever its outcome.
 */
using System.Threading.Tasks;
using System.Web;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;
using Device = Skeleton.Mobile.Framework.Device.Device;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class LoginViewModel : BackgroundViewModel
    {
        public LoginViewModel()
        {
        }

        public async Task<bool> FacebookLogin()
        {
            // This is checked before any provider UI opens, so a disabled configuration never
            // contacts Facebook.
            if (!BackendConfigurationFactory.IsSocialNetworkLoginEnabled)
            {
                Device.Instance.Dialogs.ShowDialog("Login_SocialNetworkLoginDisabledTitle".LocalizeResx(), "Login_SocialNetworkLoginDisabledMessage".LocalizeResx(), isSingleton: false);

                return false;
            }

            // The platform implementation is looked up on each call, and the scope asks for both
            // profile and email.
            IFacebookLogin fb = DependencyService.Get<IFacebookLogin>();
            string[] fbScope = { "public_profile", "email" };

            var result = await fb.Login(fbScope);
            // A successful result with an empty Id still takes the error branch, and the log then
            // records Success, Error and Id.
            if (result.Success && !string.IsNullOrEmpty(result.Id))
            {
                var loginData = new OAuthLoginResult();
                loginData.CurrentServiceType = OAuthLoginResult.ServiceType.Facebook;
                loginData.Token = result.AuthToken;

                await Task.Delay(250);

                // The last argument is true for both social logins and false for the organiser
                // login.
                var loginSuccess = await LoginAssistant.Login(loginData, this, "Facebook", true);
                // This runs only after LoginAssistant.Login has returned, whether it returned true
                // or false.
                fb.Logout();

                return loginSuccess;
            }
            else
            {
                Device.Instance.Dialogs.ShowDialog("Login_FacebookErrorTitle".LocalizeResx(), "Login_FacebookErrorMessage".LocalizeResx(), isSingleton: false);

                await ErrorLog.Instance.AddRecord(ErrorTypes.AppError, string.Format("Facebook login failed - {0}, {1}, {2}", result.Success, result.Error, result.Id), false);

                return false;
            }
        }

        public async Task<bool> GoogleLogin()
        {
            if (!BackendConfigurationFactory.IsSocialNetworkLoginEnabled)
            {
                Device.Instance.Dialogs.ShowDialog("Login_SocialNetworkLoginDisabledTitle".LocalizeResx(), "Login_SocialNetworkLoginDisabledMessage".LocalizeResx(), isSingleton: false);

                return false;
            }

            IGoogleLogin google = DependencyService.Get<IGoogleLogin>();

            var result = await google.Login();
            // For Google the token, not an Id, is the required value. The failure log records only
            // whether a token was present, never the token itself.
            if (result.Success && !string.IsNullOrEmpty(result.AuthToken))
            {
                bool loginSuccess = await LoginAssistant.Login(new OAuthLoginResult() { CurrentServiceType = OAuthLoginResult.ServiceType.Google, Token = result.AuthToken }, this, "Google", true);
                await google.Logout();

                return loginSuccess;
            }
            else
            {
                Device.Instance.Dialogs.ShowDialog("Login_GoogleErrorTitle".LocalizeResx(), "Login_GoogleErrorMessage".LocalizeResx(), isSingleton: false);

                await ErrorLog.Instance.AddRecord(ErrorTypes.AppError, string.Format("Google login failed - {0}, {1}, {2}", result.Success, result.Error, !string.IsNullOrEmpty(result.AuthToken)), false);

                return false;
            }
        }

        public async Task<bool> FenrilorLogin(string url)
        {
            // There is no enablement check or error dialog on this path. If the parsed text has no
            // "code" key, Get returns null and that null becomes the token.
            var uri = HttpUtility.ParseQueryString(url);
            var loginData = new OAuthLoginResult();
            loginData.CurrentServiceType = OAuthLoginResult.ServiceType.Fenrilor;
            loginData.Token = uri.Get("code");

            return await LoginAssistant.Login(loginData, this, "Fenrilor", false);
        }
    }
}
