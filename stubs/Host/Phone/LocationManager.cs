// Stands in for the Android location manager: the host has no location.
using System;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// The four Gps queries give null, GetCurrentLocationOutput reports Disabled, and only
    /// DistanceBetweenPoints computes, by the haversine formula on a 6,371 km sphere.
    /// </summary>
    public class LocationManager : AbsLocationManager
    {
        private const double EarthRadius = 6371000;

        public override Task<Gps> GetCurrentLocation(CancellationToken token, int milisecondsTimeout = 0) => Task.FromResult<Gps>(null);

        public override Task<Gps> GetCurrentNetworkLocation(CancellationToken token, int milisecondsTimeout = 0) => Task.FromResult<Gps>(null);

        public override Task<Gps> GetCurrentGpsLocation(CancellationToken token, int milisecondsTimeout = 0) => Task.FromResult<Gps>(null);

        public override Task<Gps> GetFusedLocation(CancellationToken token, int milisecondsTimeout = 0) => Task.FromResult<Gps>(null);

        /// <summary>
        /// Great-circle distance in metres.
        /// </summary>
        public override float DistanceBetweenPoints(Gps pointOne, Gps pointTwo)
        {
            double lat1 = pointOne.Latitude * Math.PI / 180, lat2 = pointTwo.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = (pointTwo.Longitude - pointOne.Longitude) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return (float)(2 * EarthRadius * Math.Asin(Math.Sqrt(a)));
        }

        public override bool NetworkLocationEnabled => false;

        public override bool GpsLocationEnabled => false;

        public override void Dispose()
        {
        }

        public override Task<LocationOutput> GetCurrentLocationOutput(CancellationToken token, int milisecondsTimeout = 0) => Task.FromResult(new LocationOutput { Result = LocationResult.Disabled });
    }
}
