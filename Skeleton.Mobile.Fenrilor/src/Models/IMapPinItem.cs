/*
 * Describes a map pin by its GPS location, display name, color and z-index, plus the underlying
 * data model object.
 */
using Skeleton.Mobile.Framework.Device.Location;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Models
{
    public interface IMapPinItem
    {
        object DataModel { get; }
        Gps Location { get; }
        string DisplayName { get; }
        Color PinColor { get; }
        float ZIndex { get; }
    }
}
