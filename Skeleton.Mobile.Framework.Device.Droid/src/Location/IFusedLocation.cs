/*
 * Contract for fused location: checking Google Play Services availability, then fetching a Gps fix
 * with cancellation and timeout.
 */
using Android.Content;
using Skeleton.Mobile.Framework.Device.Location;
using Skeleton.Mobile.Framework.Tools;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Droid.Location
{
    public interface IFusedLocation
    {
        bool IsGooglePlayServicesInstalled(Context context);
        Task<Gps> GetLocation(Context context, CancellationToken token, int timeout);
    }
}
