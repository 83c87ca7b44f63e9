// Stands in for Xamarin.Forms.Maps.MapType (package Xamarin.Forms.Maps, not served here).
namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }
}
