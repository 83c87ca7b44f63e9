/*
 * Declares platform location lookup through several providers, each taking a cancellation token
 * and an optional timeout, plus provider status and distance. Concrete helpers combine the two
 * status flags, reject null or near-zero fixes through ValidateLocation, and forward the old
 * fused-position name to GetFusedLocation. Gps carries a fix and compares by coordinates and
 * provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Tools;

namespace Skeleton.Mobile.Framework.Device.Location
{
    public abstract class AbsLocationManager : IDisposable
    {
        /// <summary>
        /// Measured in degrees; a fix counts as the 0,0 placeholder only when both coordinates fall
        /// inside this tolerance.
        /// </summary>
        private const double LocationTolerance = 0.001;
        public abstract Task<Gps> GetCurrentLocation(CancellationToken token, int milisecondsTimeout = 0);
        public abstract Task<Gps> GetCurrentNetworkLocation(CancellationToken token, int milisecondsTimeout = 0);
        public abstract Task<Gps> GetCurrentGpsLocation(CancellationToken token, int milisecondsTimeout = 0);
        
        public abstract Task<Gps> GetFusedLocation(CancellationToken token, int milisecondsTimeout = 0);

        public bool IsLocationServicesEnabled()
        {
            return NetworkLocationEnabled || GpsLocationEnabled;
        }

        public abstract float DistanceBetweenPoints(Gps pointOne, Gps pointTwo);

        public abstract bool NetworkLocationEnabled { get; }

        public abstract bool GpsLocationEnabled { get; }

        public abstract void Dispose();

        protected Gps ValidateLocation(Gps location)
        {
            if (location == null)
            {
                return null;
            }
            // For example, (0.0005, -0.0002) returns null, while (0.0005, 10.0) is kept because
            // its longitude is far from zero.
            if (Math.Abs(location.Latitude) < LocationTolerance && Math.Abs(location.Longitude) < LocationTolerance) // point 0,0
            {
                return null;
            }

            return location;
        }

        /// <summary>
        /// Marked obsolete as an error, so any call to it fails to compile.
        /// </summary>
        [Obsolete("Use PermissionManager for information about permissions instead this method.", true)]
        public abstract Task<LocationOutput> GetCurrentLocationOutput(CancellationToken token, int milisecondsTimeout = 0);

        [Obsolete("This method is obsolete, use GetFusedLocation instead")]
        public async Task<Gps> GetGoogleApiFusedPosition(CancellationToken token, int milisecondsTimeout = 0)
        {
            return await GetFusedLocation(token, milisecondsTimeout);
        }
    }

    public class LocationOutput
    {
        public Gps Data { get; set; }
        public LocationResult Result { get; set; }
    }

    public class Gps
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public LocationProvider Provider { get; set; }
        public string ProviderName { get; set; }

        public override string ToString()
        {
            return $"{Provider}({ProviderName}) - {Latitude}:{Longitude}";
        }

        /// <summary>
        /// Equal only for the exact same runtime type with exactly equal latitude, longitude and
        /// Provider. ProviderName is ignored, so the same point from two differently named sources
        /// of one provider compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Gps)obj);
        }

        private bool Equals(Gps other)
        {
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude) && Provider == other.Provider;
        }
    }
}
