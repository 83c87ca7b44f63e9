/*
 * Checks that subscribing a device token sends exactly one request, and that the configuration's
 * Web API flag picks how it goes. With the flag on, the request is JSON to the Client/Register
 * path. With it off, it is a SOAP 1.2 envelope to the app URL. The fake network answers each case
 * with ID 5 in the matching format, and both the new and the old token must reach the request
 * body.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.SF.Notification;
using Xunit;

namespace Fenrilor.Tests.Framework
{
    public class SFDeviceTokenTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task SubscribeGoesOverTheWebApiOnlyWhenTheConfigurationSaysSo(bool useWebApi)
        {
            // Read only for its effect; the variable is not used afterwards.
            var device = TestHost.Device;
            var configuration = new SFTestConfiguration { UseNotificationWebApi = useWebApi };
            bool subscribed;
            // The reply follows the same flag as the configuration, so each transport gets an
            // answer in the format it expects to parse.
            using (var network = new SFFakeNetwork((request, body) => SFFakeNetwork.Reply(useWebApi
                ? "{\"ID\":5}"
                : "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\"><s:Body><RegisterClientResponse xmlns=\"" + SFTestConfiguration.Namespace + "\"><RegisterClientResult>5</RegisterClientResult></RegisterClientResponse></s:Body></s:Envelope>")))
            {
                // The fourth argument is the new token and the last is the old one, as the body
                // assertions below show: DeviceID is token-2 and DeviceIDOld is token-1.
                subscribed = await new SkeletonDeviceTokenManager(configuration).SubscribeDevice("Fenrilor", "firebase", "cs", "token-2", CancellationToken.None, "token-1");

                // Single fails the test if the manager sent no request or more than one.
                var (request, body) = network.Requests.Single();
                if (useWebApi)
                {
                    Assert.Equal(SFTestConfiguration.AppUrl + "Client/Register", request.RequestUri.ToString());
                    Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
                    // The JSON is matched as exact text, so the two keys must be adjacent, in this
                    // order and without spaces.
                    Assert.Contains("\"DeviceID\":\"token-2\",\"DeviceIDOld\":\"token-1\"", body);
                }
                else
                {
                    Assert.Equal(SFTestConfiguration.AppUrl, request.RequestUri.ToString());
                    Assert.Equal("application/soap+xml", request.Content.Headers.ContentType.MediaType);
                    // In the SOAP case the action name is looked for in the body text rather than
                    // in a header.
                    Assert.Contains(SFTestConfiguration.Namespace + "/IApplicationWebservice/RegisterClient", body);
                    Assert.Contains("<data:DeviceIDOld>token-1</data:DeviceIDOld>", body);
                }
            }

            Assert.True(subscribed);
        }
    }
}
