// Stands in for Xamarin.Forms.Maps.Distance (package Xamarin.Forms.Maps, not served here).
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A length on the earth's surface.
    /// </summary>
    public struct Distance
    {
        /// <summary>
        /// Mean earth radius used for all great-circle arithmetic here.
        /// </summary>
        internal const double EarthRadiusMeters = 6371008.8;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        /// <summary>
        /// Great-circle distance by the haversine formula.
        /// </summary>
        public static Distance BetweenPositions(Position position1, Position position2)
        {
            double lat1 = ToRadians(position1.Latitude);
            double lat2 = ToRadians(position2.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(position2.Longitude - position1.Longitude);

            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return new Distance(2 * EarthRadiusMeters * Math.Asin(Math.Min(1.0, Math.Sqrt(h))));
        }

        internal static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }
}
