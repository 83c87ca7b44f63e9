using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Models.Notification;
using Skeleton.Mobile.Framework.Data.SF.Notification.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Data.Soap.SoapWebRepository;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.SF.Notification
{
    /// <summary>
    /// Presents the actions managing a device token
    /// </summary>
    internal class DeviceTokenWebRepository : SkeletonWebRepository
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="webServiceURL"></param>
        /// <param name="xmlNamespace"></param>
        public DeviceTokenWebRepository(string webServiceURL, string xmlNamespace)
            : base(webServiceURL, xmlNamespace)
        {
        }

        /// <summary>
        /// Subscribes the Device
        /// </summary>
        /// <param name="applicationId">Identifier for an application</param>
        /// <param name="platformId">Identifier for a platform</param>
        /// <param name="tokenId">Token for a device</param>
        /// <param name="oldTokenId">Old token for a device</param>
        /// <param name="userId">User identifier</param>
        /// <param name="cancellationToken">Token of cancellation in order to cancel the process</param>
        /// <returns>True if the token is successfully saved</returns>
        public async Task<bool> SubscribeDevice(
            string applicationId,
            string platformId,
            string userId,
            string tokenId,
            CancellationToken cancellationToken,
            string oldTokenId = null)
        {
            // Each call builds its own SOAP 1.1 manager for the IApplicationWebservice contract,
            // so no request state is shared between calls.
            var soapManager = new SoapManager(
                this.WebServiceURL,
                this.XmlNamespace,
                SoapManager.SoapVersion.Soap11, "IApplicationWebservice");

            string logMessage = $"ClientID {userId}; DeviceID {tokenId}; DeviceIDOld {oldTokenId}; AppId {applicationId}; PlatformId {platformId}; UserId {userId}";
            // Logged before the request so that a record exists even when the call fails or is
            // cancelled.
            await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, logMessage, "DeviceTokenWebRepository - SubscribeDevice called");

            // The hash key name is the same string as the SOAP action "RegisterClient". oldTokenId
            // stays null when the device had no earlier token.
            var result = await soapManager.SendRequest<int>(
                "RegisterClient",
                new RegisterClientInput
                {
                    ClientID = userId,
                    DeviceID = tokenId,
                    DeviceIDOld = oldTokenId,
                    ID_MobileApplication = applicationId,
                    ID_MobilePlatform = platformId,
                    Hash = Device.Device.Instance.Authentication.GetKey("RegisterClient")
                },
                cancellationToken);

            // Failures captured by the SOAP layer are rethrown to the caller rather than mapped to
            // false. False is kept only for a response that did not confirm the save.
            if (result?.Exception != null)
            {
                throw result.Exception;
            }

            // result?.Result is a nullable int here, so a missing response compares as false. Only
            // a positive value from the service counts as a saved token; zero or a negative value
            // returns false.
            if (result?.Result > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the token on the device
        /// </summary>
        /// <param name="userId">User identifier</param>
        /// <param name="tokenId">Identifier for a device</param>
        /// <param name="applicationId">Gets application identifier</param>
        /// <param name="cancellationToken">Token of cancellation in order to cancel the process</param>
        public async Task UnsubscribeDevice(
            string userId,
            string tokenId,
            string applicationId,
            CancellationToken cancellationToken)
        {
            var soapManager = new SoapManager(
                this.WebServiceURL,
                this.XmlNamespace,
                SoapManager.SoapVersion.Soap11, "IApplicationWebservice");

            string logMessage = $"ClientID {userId}; DeviceID {tokenId}; UserId {userId}";
            await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, logMessage, "DeviceTokenWebRepository - UnsubscribeDevice called");
            // The hash key name is the same string as the SOAP action "UnregisterClient".
            var result = await soapManager.SendRequest<UnregisterClientInput>(
                "UnregisterClient",
                new UnregisterClientInput
                {
                    ClientID = userId,
                    DeviceID = tokenId,
                    Hash = Device.Device.Instance.Authentication.GetKey("UnregisterClient"),
                    ID_MobileApplication = applicationId
                },
                cancellationToken);

            if (result?.Exception != null)
            {
                throw result.Exception;
            }
        }

        /// <summary>
        /// Downloads the notification based on the platform, clientId and lastNotificationId
        /// </summary>
        /// <param name="applicationId">Identifier for an application</param>
        /// <param name="platformId">Identifier for a platform</param>
        /// <param name="clientId">Identifier for a client</param>
        /// <param name="cancellationToken">Token of cancellation in order to cancel the process</param>
        /// <param name="top">Optional top filter</param>
        /// <param name="lastNotificationId">Identification of the last notification</param>
        /// <returns>List of notifications transformed in JSON</returns>
        public async Task<List<JsonNotification>> DownloadJsonNotifications(
            string applicationId,
            string platformId,
            string clientId,
            CancellationToken cancellationToken,
            int? top,
            int? lastNotificationId = null)
        {
            var soapManager = new SoapManager(
                this.WebServiceURL,
                this.XmlNamespace,
                SoapManager.SoapVersion.Soap11, "IApplicationWebservice");

            string logMessage = $"AppId {applicationId}; PlatformId {platformId}; ClientId {clientId}, LastNotificationId {lastNotificationId}";
            await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, logMessage, "DeviceTokenWebRepository - DownloadJsonNotifications called");
            // Unlike the register and unregister keys, this hash also takes the client ID, so it
            // must be computed with the same clientId that goes into the request.
            var hash = Device.Device.Instance.Authentication.GetKey("MobileClientMessageAllMobileClient", clientId);

            // ID carries lastNotificationId, and null means there is no last-seen notification.
            // Top is passed through as given, including null.
            var result = await soapManager.SendRequest<MobileClientMessageAllMobileClientResult>(
                "MobileClientMessageAllMobileClient",
                new MobileClientMessageAllMobileClientInput
                {
                    ClientID = clientId,
                    Hash = hash,
                    ID = lastNotificationId,
                    ID_MobileApplication = applicationId,
                    ID_MobilePlatform = platformId,
                    Top = top,
                },
                cancellationToken);
            
            if (result?.Exception != null)
            {
                throw result.Exception;
            }

            return this.LoadJsonNotifications(result.Result.MobileClientMessageAllMobileClientOutput);
        }

        /// <summary>
        /// Loads the content response as JSON notification
        /// </summary>
        /// <param name="result">The response of the server</param>
        /// <returns>Returns the response in JSOn format</returns>
        private List<JsonNotification> LoadJsonNotifications(List<MobileClientMessageAllMobileClientOutput> result)
        {
            var notifications = new List<JsonNotification>();
            for (int i = 0; i < result.Count; i++)
            {
                // Entries without an ID are dropped, so the returned list can be shorter than the
                // server output. Kept entries stay in server order, and an empty output gives an
                // empty list.
                if (result[i].ID.HasValue)
                {
                    var notification = new JsonNotification
                    {
                        Id = result[i].ID,
                        JsonContent = result[i].Content,
                        Sent = result[i].Sent
                    };

                    notifications.Add(notification);
                }
            }

            return notifications;
        }
    }
}
