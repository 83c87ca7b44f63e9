/*
 * Contract through which the manager reaches the notification service, letting it switch between
 * REST and SOAP transports. Subscribe reports success as a bool, unsubscribe returns no result,
 * and download returns the raw output rows.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.SF.Notification.Models;


namespace Skeleton.Mobile.Framework.Data.SF.Notification.WebRepository
{
    internal interface IDeviceTokenWebRepository
    {
        Task<bool> SubscribeDevice(RegisterClientInput input, CancellationToken cancellationToken);

        Task UnsubscribeDevice(UnregisterClientInput input, CancellationToken cancellationToken);

        Task<List<MobileClientMessageAllMobileClientOutput>> DownloadJsonNotifications(MobileClientMessageAllMobileClientInput input,
            CancellationToken cancellationToken);
    }
}
