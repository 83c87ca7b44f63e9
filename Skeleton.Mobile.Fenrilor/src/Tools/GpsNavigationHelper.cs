/*
 * Logs an analytics event for the venue, asks for location permission on iOS, and then hands the
 * target position and title to the device's online navigation, which routes from the user's
 * current location.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;
using Device = Skeleton.Mobile.Framework.Device.Device;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class GpsNavigationHelper
    {
        /// <summary>
        /// NavigateToVenue
        /// </summary>
        public static async Task NavigateToVenue(Gps targetLocation, string targetTitle)
        {
            // The analytics service may not be registered, so the null-conditional call skips
            // logging rather than blocking navigation.
            var firebaseService = DependencyService.Get<IFirebaseAnalyticsService>();
            firebaseService?.LogEvent("NavigateToVenue_Clicked", FirebaseAnalyticsParameterName.ItemName, targetTitle);
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await Device.Instance.PermissionsManager.RequestLocationInUsePermission(false);
            }

            // The third argument is the localized label for the starting point of the route.
            await Device.Instance.OnlineNavigationManager
                .NavigateFromCurrentLocation(targetLocation, targetTitle, "Venue_MyLocation".LocalizeResx());
        }
    }
}
