/*
 * Handles push-notification registration and message download for the device. Each public method
 * logs a Debug record, then builds a request model whose Hash is a per-operation key from the
 * device authentication. It then hands the model to a repository created fresh for that call. The
 * constructor reads configuration once, and that choice of REST or SOAP is fixed for the manager's
 * lifetime. Both repositories target the selected notification web service. Exceptions raised
 * inside the try blocks go to HandleException and become a false or null result, so callers must
 * check what comes back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Notification;
using Skeleton.Mobile.Framework.Data.SF.Notification.Models;
using Skeleton.Mobile.Framework.Data.SF.Notification.WebRepository;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Framework.Data.SF.Notification
{
    public class SkeletonDeviceTokenManager : AbsManager
    {
        /// <summary>
        /// Kept by reference, so SelectedWebService's URL and XML namespace are read again each
        /// time a repository is built.
        /// </summary>
        private WebServiceConfiguration webServiceConfiguration;
        /// <summary>
        /// Copied as a bool at construction; later changes to UseNotificationWebApi are not seen by
        /// this manager.
        /// </summary>
        private bool useNotificationWebApi;

        public SkeletonDeviceTokenManager(AbsConfigurationFactory factory)
        {
            this.webServiceConfiguration = factory.NotificationServiceConfiguration;
            this.useNotificationWebApi = factory.SFMConfiguration.UseNotificationWebApi;
        }
        
        /// <summary>
        ///     Subscribe new device for notification
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="platformId"></param>
        /// <param name="userId"></param>
        /// <param name="tokenId"></param>
        /// <param name="oldTokenId"></param>
        /// <returns></returns>
        public async Task<bool> SubscribeDevice(string applicationId, string platformId, string userId, string tokenId,
            CancellationToken cancellationToken, string oldTokenId = null)
        {
            bool result;
            // A null or empty token skips the web call, logs an Alert and returns false.
            if (!string.IsNullOrEmpty(tokenId))
            {
                // Created outside the try, so an exception while building the repository reaches
                // the caller rather than HandleException.
                IDeviceTokenWebRepository webRepository = GetDeviceTokenWebRepository();
                try
                {
                    // userId appears twice in the log, as ClientID and as UserId, matching that it
                    // is sent as ClientID.
                    string details = "ClientID " + userId
                                                 + "; DeviceID " + tokenId
                                                 + "; DeviceIDOld " + oldTokenId
                                                 + "; AppId " + applicationId
                                                 + "; PlatformId " + platformId
                                                 + "; UserId " + userId;
                    await ErrorLog.Instance.AddRecord(Error.Log.ErrorTypes.Debug, details,
                        "IDeviceTokenWebRepository - SubscribeDevice called", false);

                    RegisterClientInput input = new RegisterClientInput
                    {
                        ClientID = userId,
                        DeviceID = tokenId,
                        DeviceIDOld = oldTokenId,
                        ID_MobileApplication = applicationId,
                        ID_MobilePlatform = platformId,
                        Hash = Device.Device.Instance.Authentication.GetKey("RegisterClient")
                    };

                    // The repository decides the result; over REST, that means whether the
                    // register response carried an ID.
                    return await webRepository.SubscribeDevice(input, cancellationToken);
                }
                catch (Exception e)
                {
                    // Failures are reported as false instead of being rethrown.
                    await HandleException(e, true);
                    return false;
                }
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Error.Log.ErrorTypes.Alert, "Device token is null - Device wasn't registred", false);
                result = false;
            }
            return result;
        }

        /// <summary>
        ///     Unsubscribe new device from notification
        /// </summary>
        /// <param name="userId"></param> 
        /// <param name="tokenId"></param> 
        /// <param name="applicationId"></param> 
        /// <returns></returns>
        public async Task<bool> UnsubscribeDevice(string userId, string tokenId, string applicationId, CancellationToken cancellationToken)
        {
            bool result;
            // Same guard as SubscribeDevice: a null or empty token gives an Alert log and false,
            // with no web call.
            if (!string.IsNullOrEmpty(tokenId))
            {
                IDeviceTokenWebRepository webRepository = GetDeviceTokenWebRepository();
                try
                {
                    string details = "ClientID " + userId
                                                 + "; DeviceID " + tokenId
                                                 + "; UserId " + userId;
                    await ErrorLog.Instance.AddRecord(Error.Log.ErrorTypes.Debug, details,
                        "IDeviceTokenWebRepository - UnsubscribeDevice called", false);

                    // Sends no platform; the key is for the "UnregisterClient" operation.
                    UnregisterClientInput input = new UnregisterClientInput()
                    {
                        ClientID = userId,
                        DeviceID = tokenId,
                        Hash = Mobile.Framework.Device.Device.Instance.Authentication.GetKey("UnregisterClient"),
                        ID_MobileApplication = applicationId
                    };

                    // The repository returns nothing, so success means only that no exception was
                    // thrown.
                    await webRepository.UnsubscribeDevice(input, cancellationToken);
                    return true;
                }
                catch (Exception e)
                {
                    await HandleException(e, true);
                    return false;
                }
            }
            else
            {
                await ErrorLog.Instance.AddRecord(Error.Log.ErrorTypes.Alert, "Device token is null - Device wasn't unregistred", false);
                result = false;
            }
            return result;
        }

        /// <summary>
        ///     Download all JsonNotifications
        /// </summary>
        /// <param name="applicationId"></param> 
        /// <param name="platformId"></param> 
        /// <param name="clientId"></param> 
        /// <param name="lastNotificationId"></param> 
        /// <returns>List of JsonNotification objects. Response from server.</returns>
        public async Task<List<JsonNotification>> DownloadJsonNotifications(string applicationId, string platformId, string clientId,
            CancellationToken cancellationToken, int? top = null, int? lastNotificationId = null)
        {
            // Built outside the try, as in the other two methods.
            IDeviceTokenWebRepository webRepository = GetDeviceTokenWebRepository();
            try
            {
                string details = string.Format("AppId {0}; PlatformId {1}; ClientId {2}, LastNotificationId {3}",
                    applicationId, platformId, clientId, lastNotificationId);
                await ErrorLog.Instance.AddRecord(Error.Log.ErrorTypes.Debug, details,
                    "IDeviceTokenWebRepository - DownloadJsonNotifications called", false);

                // Unlike the register and unregister keys, this key also takes clientId as an
                // input.
                var key = Device.Device.Instance.Authentication.GetKey("MobileClientMessageAllMobileClient", clientId);
                MobileClientMessageAllMobileClientInput input = new MobileClientMessageAllMobileClientInput
                {
                    ClientID = clientId,
                    Hash = key,
                    ID = lastNotificationId,
                    ID_MobileApplication = applicationId,
                    ID_MobilePlatform = platformId,
                    Top = top
                };

                var result = await webRepository.DownloadJsonNotifications(input, cancellationToken);
           

                // If the repository returned a null list, the loop in LoadJsonNotifications would
                // throw here, and the catch would turn that into a null return.
                return LoadJsonNotifications(result);
            }
            catch (Exception e)
            {
                await HandleException(e, true);
                // A null return signals failure; an empty list means the call worked but no row
                // had an ID.
                return null;
            }
        }

        /// <summary>
        /// Keeps server order and skips rows with a null ID. For example, rows with IDs 5, null and
        /// 7 give two notifications, 5 then 7.
        /// </summary>
        private List<JsonNotification> LoadJsonNotifications(List<MobileClientMessageAllMobileClientOutput> result)
        {
            List<JsonNotification> jsonNotifications = new List<JsonNotification>();

            foreach (MobileClientMessageAllMobileClientOutput jsonDb in result)
            {
                if (jsonDb.ID != null)
                {
                    JsonNotification notification = new JsonNotification
                    {
                        Id = jsonDb.ID,
                        JsonContent = jsonDb.Content,
                        Sent = jsonDb.Sent
                    };
                    jsonNotifications.Add(notification);
                }
            }

            return jsonNotifications;
        }

        /// <summary>
        /// Builds a new repository per call; REST needs only the URL, while SOAP also takes the XML
        /// namespace.
        /// </summary>
        private IDeviceTokenWebRepository GetDeviceTokenWebRepository()
        {
            if (useNotificationWebApi)
            {
                return new RestDeviceTokenWebRepository(webServiceConfiguration.SelectedWebService.URL);
            }

            return new SoapDeviceTokenWebRepository(webServiceConfiguration.SelectedWebService.URL, webServiceConfiguration.SelectedWebService.XmlNamespace);
        }
    }
}
