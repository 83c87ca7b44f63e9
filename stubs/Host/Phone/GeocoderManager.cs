// Stands in for the Android geocoder: the host finds no address or position.
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class GeocoderManager : AbsGeocoderManager
    {
        public override Task<Address> GetAddressesForPosition(Gps position) => Task.FromResult<Address>(null);

        public override Task<string> GetCountryForPosition(Gps position) => Task.FromResult<string>(null);

        public override Task<Gps> GetPositionsForAddress(string address) => Task.FromResult<Gps>(null);

        public override Task<Gps> GetPositionsForAddress(Address address) => Task.FromResult<Gps>(null);
    }
}
