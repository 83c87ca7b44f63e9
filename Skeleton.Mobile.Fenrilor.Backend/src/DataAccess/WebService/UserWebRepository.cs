/*
 * Calls the app's own web service through helpers from AbsCheckingWebRepository.
 * GetSkeletonPassword exchanges an OAuthLoginResult for an Account through festivalskeletonverify,
 * and FestivalUserLogin signs in with a user name and SkeletonPassword. FestivalUserLogin also
 * sends the time private data was last loaded, if SettingsManager has one. Both calls carry the
 * festival key from BackendConfigurationFactory and the language code, and both log before and
 * after the request.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Guid;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService
{
    /// <summary>
    /// Auth WS
    /// </summary>
    /// <seealso cref="Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract.AbsCheckingWebRepository" />
    internal class UserWebRepository : AbsCheckingWebRepository
    {

        /// <summary>
        /// Vrací uživatelské heslo pro servis Skeleton, na který slouží pro přihlášení.
        /// </summary>
        /// <param name="loginData">The login data.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public async Task<Models.Account> GetSkeletonPassword(OAuthLoginResult loginData, Language language)
        {
            string festivalKey = BackendConfigurationFactory.FestivalKey;
            string methodName = "festivalskeletonverify";
            // The token and festival key are logged only through GetMaskedToken.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                            $"methodUrl: {methodName}; CurrentServiceType={loginData.CurrentServiceType}, Token={loginData.Token.GetMaskedToken()}, Lang={language.Code}, Key={festivalKey.GetMaskedToken()}", string.Empty,
                            $"UserWebRepository.{methodName} - SendGetRequest");

            // The log line above masks the token and key, but the request sends both as they are,
            // next to CurrentServiceType and the language code.
            var ret = await SendSkeletonGetRequest<Models.Account>(methodName,
                                                            $"?CurrentServiceType={loginData.CurrentServiceType}&Token={loginData.Token}&Key={festivalKey}&Lang={language.Code}");

            // Account has no ToString override, so this logs the type name rather than the login.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, ret.ToString(), string.Empty, $"UserWebRepository.{methodName} finished");
            return ret;
        }
        #region Body Authentication
        /// <summary>
        ///     Festival Users the login.
        /// </summary>
        /// <param name="login">The login.</param>
        /// <param name="password">The password.</param>
        /// <param name="language">The language.</param>
        /// <returns></returns>
        public async Task<WSResult> FestivalUserLogin(string login, string password, Language language)
        {
            string festivalKey = BackendConfigurationFactory.FestivalKey;
            // DateTime.MinValue marks that no private data was ever loaded; in that case no Date
            // parameter is added.
            DateTime lastLoaded = SettingsManager.Instance.LoadLastLoadedPrivateData();
            // Otherwise the time is written in the round-trip o format and then escaped, so, for
            // example, each colon in the time is sent as %3A.
            string date = lastLoaded == DateTime.MinValue ? string.Empty : "&Date=" + Uri.EscapeDataString(lastLoaded.ToString("o"));
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $"methodUrl: FestivalUserLogin; UserName = {login}, LastLoaded={date}, Lang={language.Code}",
                "UserWebRepository.FestivalUserLogin - SendGetRequest",
                false);
            // User name and password are escaped, and null becomes empty text; the festival key
            // and language code are inserted as they are.
            WSResult ret = await SendGetRequest<WSResult>("FestivalUserLogin",
                "?Key=" + festivalKey + "&UserName=" + Uri.EscapeDataString(login ?? string.Empty) + "&SkeletonPassword=" + Uri.EscapeDataString(password ?? string.Empty) + "&Lang=" + language.Code + "&" + date);
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, ret.ToString(), string.Empty, "UserWebRepository.FestivalUserLogin finished");
            return ret;
        }
        #endregion
    }
}
