/*
 * A festival venue with a display name, an Order number, capacity and floor as text, a note, an
 * Address and a GPS location.
 */
using Skeleton.Mobile.Framework.Device.Location;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Venue
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public int Order { get; set; }
        public string Capacity { get; set; }
        public string Floor { get; set; }
        public string Note { get; set; }
        public Address Address { get; set; }
        public Gps Location { get; set; }
    }
}
