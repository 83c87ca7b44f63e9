/*
 * Outcome of a location lookup, with OK as zero default.
 */
namespace Skeleton.Mobile.Framework.Device.Location
{
    public enum LocationResult
    {
        OK = 0,
        NotFound = 1,
        Disabled = 2,
        Unknown = 3
    }
}
