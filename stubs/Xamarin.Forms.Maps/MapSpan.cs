// Stands in for Xamarin.Forms.Maps.MapSpan (package Xamarin.Forms.Maps, not served here).
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A map region: a centre and the latitude and longitude it spans, in degrees.
    /// </summary>
    public class MapSpan
    {
        /// <summary>
        /// Metres in one degree of latitude (and of longitude on the equator).
        /// </summary>
        const double MetersPerDegree = Distance.EarthRadiusMeters * Math.PI / 180.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Abs(latitudeDegrees), 180.0);
            LongitudeDegrees = Math.Min(Math.Abs(longitudeDegrees), 360.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>
        /// Half the shorter side of the span, so a circle of this radius round the centre fits inside.
        /// </summary>
        public Distance Radius
        {
            get
            {
                double latMeters = LatitudeDegrees * MetersPerDegree;
                double lonMeters = LongitudeDegrees * MetersPerDegree * Math.Cos(Distance.ToRadians(Center.Latitude));
                return Distance.FromMeters(Math.Min(latMeters, lonMeters) / 2);
            }
        }

        /// <summary>
        /// The span whose inner circle round the centre has the given radius.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double latDegrees = 2 * radius.Meters / MetersPerDegree;
            double lonDegrees = 2 * radius.Meters / (MetersPerDegree * Math.Cos(Distance.ToRadians(center.Latitude)));
            return new MapSpan(center, latDegrees, lonDegrees);
        }
    }
}
