/*
 * A ticketing type that carries its own purchase and cancel URLs.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class EventiveTicketingType : AbsTicketingType
    {
        public string Url { get; set; }
        public string CancelUrl { get; set; }
    }
}
