/*
 * Handles the account calls made at login. GetJWToken trades an authorization code for an ID
 * token. GetSkeletonPassword exchanges a provider token for an account record read from XML.
 * ValidateSkeletonPassword checks a login and password against the web service. Each call builds
 * its own RestManager, and the last two share the WebService base address.
 */
using Newtonsoft.Json;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.FenrilorWebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Error.Log;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.FenrilorWebService
{
    internal class LoginWebRepository
    {
        private const string WebService = "https://backoffice.festivalhub.example/demo/2019/en/ws/YOUR_WS_KEY/";

        public async Task<string> GetJWToken(string code)
        {
            var restManager = new RestManager<object>("https://account.festivalhub.example/auth/realms/Festival/protocol/openid-connect/")
            {
                ContentType = "application/x-www-form-urlencoded"
            };
            // Posts a form-encoded authorization_code grant to the token endpoint, with the code
            // appended to the body as given.
            var result = await restManager.SendPostRequestWithRawResult(
                "token",
                "grant_type=authorization_code&code=" + code + "&client_id=YOUR_CLIENT_ID&redirect_uri=com.example.festivalapp:/auth");

            var jsonResult = JsonConvert.DeserializeObject<TokenResult>(result);

            // Only id_token is returned; the access and refresh tokens are dropped.
            return jsonResult.id_token;
        }

        public async Task<account> GetSkeletonPassword(OAuthLoginResult loginData)
        {
            var restManager = new RestManager<object>(WebService);

            string token;
            // Each provider's token goes under its own query parameter; any other service type
            // throws NotImplementedException before a request is sent.
            switch (loginData.CurrentServiceType)
            {
                case OAuthLoginResult.ServiceType.Google:
                    token = "?google_id_token=" + loginData.Token;
                    break;
                case OAuthLoginResult.ServiceType.Facebook:
                    token = "?facebook_access_token=" + loginData.Token;
                    break;
                case OAuthLoginResult.ServiceType.Eventive:
                    token = "?jwt=" + loginData.Token;
                    break;
                default:
                    throw new System.NotImplementedException($"Unknown Account service type: {loginData.CurrentServiceType}");
            }

            var result = await restManager.SendGetRequestWithRawResult("skeleton-account-verify.xml", token, CancellationToken.None, null, false);

            try
            {
                // XmlSerializer takes the root element name from the type name, so the response
                // root must be named account to match the lowercase class.
                var serializer = new XmlSerializer(typeof(account));
                using (TextReader reader = new StringReader(result))
                {
                    return (account)serializer.Deserialize(reader);
                }
            }
            catch (System.Exception)
            {
                // Only the response length is logged, then the exception is rethrown with its
                // stack intact.
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Bad xml content - length " + result?.Length, false);
                throw;
            }
        }

        /// <summary>
        /// Returns true whenever the request finishes without throwing; the response body is never
        /// read.
        /// </summary>
        public async Task<bool> ValidateSkeletonPassword(string login, string skeletonPassword)
        {
            var restManager = new RestManager<object>(WebService);

            await restManager.SendGetRequestWithRawResult("skeleton-account-details.xml", $"?login={login}&skeleton_password={skeletonPassword}", CancellationToken.None, null, false);
            return true;
        }
    }
}
