/*
 * Sends device registration, unregistration and notification download requests to a SOAP 1.2 web
 * service, using the URL and XML namespace held by the base class. Each method builds its own
 * SoapManager for the "IApplicationWebservice" contract, sends one named operation with the
 * caller's input and cancellation token, and rethrows any exception carried inside the returned
 * ServiceResult rather than handing it back.
 */
using Skeleton.Mobile.Framework.Data.Soap.Models;
using Skeleton.Mobile.Framework.Data.Soap.SoapWebRepository;
using Skeleton.Mobile.Framework.Data.SF.Notification.Models;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace Skeleton.Mobile.Framework.Data.SF.Notification.WebRepository
{
    internal class SoapDeviceTokenWebRepository : SkeletonWebRepository, IDeviceTokenWebRepository
    {
        public SoapDeviceTokenWebRepository(string webServiceURL, string xmlNamespace)
            : base(webServiceURL, xmlNamespace)
        {
        }


        public async Task<bool> SubscribeDevice(RegisterClientInput input, CancellationToken cancellationToken)
        {

            // A new manager is built on every call, so no SOAP state carries over between
            // requests.
            SoapManager manager = new SoapManager(WebServiceURL, XmlNamespace, SoapManager.SoapVersion.Soap12, "IApplicationWebservice");
            ServiceResult<int> serviceResult = await manager.SendRequest<int>("RegisterClient", input, cancellationToken);
            if (serviceResult?.Exception != null)
                throw serviceResult.Exception;
            // The lifted comparison is false when the result or wrapper is null, so only a
            // positive id counts as success: 7 returns true, while 0 or -1 returns false.
            if (serviceResult?.Result > 0)
                return true;

            return false;
        }


        public async Task UnsubscribeDevice(
            UnregisterClientInput input, CancellationToken cancellationToken)
        {
            SoapManager manager = new SoapManager(WebServiceURL, XmlNamespace, SoapManager.SoapVersion.Soap12, "IApplicationWebservice");
            // The response body is discarded; only a carried exception affects the caller.
            ServiceResult<UnregisterClientInput> serviceResult = await manager.SendRequest<UnregisterClientInput>("UnregisterClient", input, cancellationToken);
            if (serviceResult?.Exception != null)
                throw serviceResult.Exception;
        }


        public async Task<List<MobileClientMessageAllMobileClientOutput>> DownloadJsonNotifications(MobileClientMessageAllMobileClientInput input, CancellationToken cancellationToken)
        {
            SoapManager manager = new SoapManager(WebServiceURL, XmlNamespace, SoapManager.SoapVersion.Soap12, "IApplicationWebservice");
            ServiceResult<MobileClientMessageAllMobileClientResult> serviceResult = await manager.SendRequest<MobileClientMessageAllMobileClientResult>("MobileClientMessageAllMobileClient", input, cancellationToken);
            if (serviceResult?.Exception != null)
                throw serviceResult.Exception;
            // The wrapper's output list is returned as is, without copying or filtering.
            return serviceResult.Result.MobileClientMessageAllMobileClientOutput;
        }
    }
}
