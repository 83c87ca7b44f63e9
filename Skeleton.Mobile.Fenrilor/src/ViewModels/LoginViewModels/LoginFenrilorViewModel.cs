/*
 * Runs sign-in for the login screen through Facebook, Google, Apple or a Fenrilor redirect. Each
 * social method first checks that social-network login is enabled. It then gets the platform login
 * service from Xamarin.Forms DependencyService and, on a usable result, wraps the provider token
 * in an OAuthLoginResult passed to LoginAssistant.Login together with this view model. The
 * provider session is logged out after that call whether or not it succeeded. Failures write a
 * development error record, and all but Apple also show a localized dialog.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels
{
    internal class LoginFenrilorViewModel : BackgroundViewModel
    {
        public LoginFenrilorViewModel()
        {
        }

        /// <summary>
        /// Asks for the "public_profile" and "email" permissions. It returns the backend login
        /// outcome, or false when login is disabled or the provider result is unusable.
        /// </summary>
        public async Task<bool> FacebookLogin()
        {
            if (!BackendConfigurationFactory.IsSocialNetworkLoginEnabled)
            {
                Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledTitle"), StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledMessage"));
                return false;
            }

            IFacebookLogin facebookLogin = DependencyService.Get<IFacebookLogin>();

            SocialLoginResult facebookLoginResult = await facebookLogin.Login(new string[] { "public_profile", "email" });

            // A result counts as usable only if it succeeded and carries a non-empty Id, although
            // it is AuthToken that is sent on. A Success of true with an empty Id still takes the
            // error branch.
            if (facebookLoginResult.Success && !String.IsNullOrEmpty(facebookLoginResult.Id))
            {
                OAuthLoginResult loginResult = new OAuthLoginResult();
                loginResult.CurrentServiceType = OAuthLoginResult.ServiceType.Facebook;
                loginResult.Token = facebookLoginResult.AuthToken;

                // hide login form
                await Task.Delay(250);

                // Every social method passes true as the last argument, and FenrilorLogin alone
                // passes false. The name string differs per provider.
                bool loginSuccess = await LoginAssistant.Login(loginResult, this, "Facebook", true);

                // Runs after the backend login, regardless of loginSuccess.
                facebookLogin.Logout();

                loginResult = null;

                return loginSuccess;
            }
            else
            {
                Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Login_FacebookErrorTitle"), StringExtensions.LocalizeResx("Login_FacebookErrorMessage"));
                // The record holds the Success flag, the Error and the Id. For example, a
                // succeeded login with an empty Id logs "Facebook login failed - True, …, " with
                // nothing after the last comma.
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Development, $"Facebook login failed - {facebookLoginResult.Success}, {facebookLoginResult.Error}, {facebookLoginResult.Id}");

                return false;
            }
        }

        public async Task<bool> GoogleLogin()
        {
            if (!BackendConfigurationFactory.IsSocialNetworkLoginEnabled)
            {
                Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledTitle"), StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledMessage"));
                return false;
            }

            IGoogleLogin googleLogin = DependencyService.Get<IGoogleLogin>();

            SocialLoginResult googleLoginResult = await googleLogin.Login();

            // Unlike Facebook, Google's result is judged by a non-empty AuthToken rather than an
            // Id.
            if (googleLoginResult.Success && !String.IsNullOrEmpty(googleLoginResult.AuthToken))
            {
                bool loginSuccess = await LoginAssistant.Login(new OAuthLoginResult()
                {
                    CurrentServiceType = OAuthLoginResult.ServiceType.Google,
                    Token = googleLoginResult.AuthToken,
                }, this, "Google", true);

                // Here Logout is awaited, so the method returns only after the Google session is
                // closed.
                await googleLogin.Logout();

                return loginSuccess;
            }
            else
            {
                Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Login_GoogleErrorTitle"), StringExtensions.LocalizeResx("Login_GoogleErrorMessage"));
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Development, $"Google login failed - {googleLoginResult.Success}, {googleLoginResult.Error}");

                return false;
            }
        }

        public async Task<bool> AppleLogin()
        {
            if (!BackendConfigurationFactory.IsSocialNetworkLoginEnabled)
            {
                Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledTitle"), StringExtensions.LocalizeResx("Login_SocialNetworkLoginDisabledMessage"));
                return false;
            }

            IAppleLogin appleLogin = DependencyService.Get<IAppleLogin>();

            SocialLoginResult appleLoginResult = await appleLogin.Login();

            // Apple's result is also judged by a non-empty AuthToken.
            if (appleLoginResult.Success && !String.IsNullOrEmpty(appleLoginResult.AuthToken))
            {
                bool loginSuccess = await LoginAssistant.Login(new OAuthLoginResult()
                {
                    CurrentServiceType = OAuthLoginResult.ServiceType.Apple,
                    Token = appleLoginResult.AuthToken,
                }, this, "Apple", true);

                appleLogin.Logout();

                return loginSuccess;
            }
            else
            {
                // On this path only the error record is written and no dialog is shown.
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Development, $"Apple login failed - {appleLoginResult.Success}, {appleLoginResult.Error}");

                return false;
            }
        }

        /// <summary>
        /// Virtual, so a derived view model can replace how the redirect URL becomes a token.
        /// Unlike the social methods, it skips the social-login-enabled check.
        /// </summary>
        public virtual async Task<bool> FenrilorLogin(string url)
        {
            // Get returns null when no "code" key is parsed, and that null becomes the token as
            // is.
            string code = HttpUtility.ParseQueryString(url).Get("code");

            OAuthLoginResult loginFenrilorResult = new OAuthLoginResult()
            {
                CurrentServiceType = OAuthLoginResult.ServiceType.Fenrilor,
                Token = code
            };

            return await LoginAssistant.Login(loginFenrilorResult, this, "Fenrilor", false);
        }
    }
}
