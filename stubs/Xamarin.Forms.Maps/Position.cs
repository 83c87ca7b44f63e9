// Stands in for Xamarin.Forms.Maps.Position (package Xamarin.Forms.Maps, not served here).
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A point on the earth in degrees; latitude is clamped to [-90, 90], longitude wrapped into [-180, 180].
    /// </summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = longitude > 180 || longitude < -180 ? ((longitude % 360) + 540) % 360 - 180 : longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other)
        {
            return Latitude == other.Latitude && Longitude == other.Longitude;
        }

        public override bool Equals(object obj)
        {
            return obj is Position other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();
        }

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }
}
