/*
 * Where a location came from; each member has an explicit number.
 */
namespace Skeleton.Mobile.Framework.Device.Location
{
    public enum LocationProvider
    {
        Unknown = 0,
        Gps = 4,
        Network = 3,
        Cache = 1,
        Fused = 2
    }
}
