// Stands in for the Android online navigation (handing the route to a maps app): the host prints the
// request.
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Only prints the target and returns a finished task; no route is opened, and transport and
    /// myLocationTitle are ignored.
    /// </summary>
    public class OnlineNavigationManager : IOnlineNavigationManager
    {
        public Task NavigateFromCurrentLocation(Gps targetLocation) => NavigateFromCurrentLocation(targetLocation, null, null);

        public Task NavigateFromCurrentLocation(Gps targetLocation, string targetTitle) => NavigateFromCurrentLocation(targetLocation, targetTitle, null);

        public Task NavigateFromCurrentLocation(Gps targetLocation, string targetTitle, string myLocationTitle)
        {
            Console.WriteLine($"Navigation: to {targetTitle} ({targetLocation.Latitude}, {targetLocation.Longitude})");
            return Task.CompletedTask;
        }

        public Task NavigateFromCurrentLocation(Gps targetLocation, TransportType preferredTransport) => NavigateFromCurrentLocation(targetLocation, null, null);
    }
}
