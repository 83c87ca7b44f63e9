/*
 * A trip of the user as an outbound and an inbound leg.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Travel
    {
        public int Id { get; set; }
        public TravelInfo Outbound { get; set; }
        public TravelInfo Inbound { get; set; }
    }
}
