/*
 * Declares platform geocoding between Gps positions and addresses, plus an Address type with two
 * formatted views.
 */
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Location
{
    public abstract class AbsGeocoderManager
    {
        public abstract Task<Address> GetAddressesForPosition(Gps position);
        public abstract Task<string> GetCountryForPosition(Gps position);

        public abstract Task<Gps> GetPositionsForAddress(string address);
        public abstract Task<Gps> GetPositionsForAddress(Address address);
    }

    public class Address
    {
        public string Street { get; set; }
        public string StreetNumber { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// Joins street, number and city with single spaces; null parts become empty, and Postcode
        /// and Country are left out.
        /// </summary>
        public string SingleLineAddress { get { return Street + " " + StreetNumber + " " + City; } }

        /// <summary>
        /// Puts city and country on their own lines; Postcode is left out here as well.
        /// </summary>
        public string MultiLineAddress { get { return Street + " " + StreetNumber + "\n" + City + "\n" + Country; } }
    }
}
