/*
 * Sends the notification requests as REST calls against one base URL. Each method creates its own
 * SkeletonRestManager with an empty second argument and a null third. Register and unregister post
 * their input models as they are. The message download is a GET on /Message/All whose query string
 * is assembled from whichever input fields are set.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Rest.RestWebRepository;
using Skeleton.Mobile.Framework.Data.SF.Notification.Models;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.WebRepository
{
    internal class RestDeviceTokenWebRepository : IDeviceTokenWebRepository
    {
        private string url;

        public RestDeviceTokenWebRepository(string url)
        {
            this.url = url;
        }

        public async Task<bool> SubscribeDevice(RegisterClientInput input, CancellationToken cancellationToken)
        {
            // The register response is read into RegisterClientOutput so its ID can be checked.
            SkeletonRestManager<RegisterClientOutput> rest = new SkeletonRestManager<RegisterClientOutput>(this.url, "", null);
            var result = await rest.SendPostRequest("/Client/Register", input);
            // If the response object itself were null, this line would throw, and the manager's
            // catch would turn that into false.
            return result.ID != null;
        }

        public async Task UnsubscribeDevice(UnregisterClientInput input, CancellationToken cancellationToken)
        {
            // Reuses the register response type; whatever the server returns is ignored.
            SkeletonRestManager<RegisterClientOutput> rest = new SkeletonRestManager<RegisterClientOutput>(this.url, "", null);
            await rest.SendPostRequest("/Client/Unregister", input);
        }

        public async Task<List<MobileClientMessageAllMobileClientOutput>> DownloadJsonNotifications(
            MobileClientMessageAllMobileClientInput input, CancellationToken cancellationToken)
        {
            SkeletonRestManager<List<MobileClientMessageAllMobileClientOutput>> rest = new SkeletonRestManager<List<MobileClientMessageAllMobileClientOutput>>(this.url, "", null);

            // Collects name=value pairs: strings only when non-empty, nullable values only when
            // set. Values are appended as they are.
            List<string> getUrl = new List<string>();

            if (!string.IsNullOrEmpty(input.ClientID))
            {
                getUrl.Add("ClientID="+input.ClientID);
            }
            if (!string.IsNullOrEmpty(input.Hash))
            {
                getUrl.Add("Hash="+input.Hash);
            }
            if (!string.IsNullOrEmpty(input.ID_MobileApplication))
            {
                getUrl.Add("ID_MobileApplication="+input.ID_MobileApplication);
            }
            if (!string.IsNullOrEmpty(input.ID_MobilePlatform))
            {
                getUrl.Add("ID_MobilePlatform="+input.ID_MobilePlatform);
            }
            if (input.ID != null)
            {
                // nameof gives the bare property name, so an ID of 42 adds "ID=42".
                getUrl.Add($"{nameof(input.ID)}={input.ID}");
            }
            if (input.ID_Login != null)
            {
                getUrl.Add($"{nameof(input.ID_Login)}={input.ID_Login}");
            }
            if (input.Top != null)
            {
                getUrl.Add($"{nameof(input.Top)}={input.Top}");
            }

            // Example: ClientID "c1" and Top 10 with nothing else set give "?ClientID=c1&Top=10".
            // With no fields set, the query is just "?".
            return await rest.SendGetRequest("/Message/All", "?"+string.Join("&", getUrl));
        }
    }
}
