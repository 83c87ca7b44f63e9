/*
 * Contract for navigating from the current position to a Gps target; overloads add target and
 * start titles or a preferred TransportType, whose zero value, Driving, is the default.
 */
using Skeleton.Mobile.Framework.Device.Tools;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Location
{
    public interface IOnlineNavigationManager
    {
        Task NavigateFromCurrentLocation(Gps targetLocation);
        Task NavigateFromCurrentLocation(Gps targetLocation, string targetTitle);
        Task NavigateFromCurrentLocation(Gps targetLocation, string targetTitle, string myLocationTitle);
        Task NavigateFromCurrentLocation(Gps targetLocation, TransportType preferredTransport);
    }

    public enum TransportType
    {
        Driving = 0,
        Walking = 1,
        Bicycling = 2
    }
}
