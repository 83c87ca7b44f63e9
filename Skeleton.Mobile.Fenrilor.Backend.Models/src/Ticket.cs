namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// A ticket of the ticketing service; EventId matches a screening's TicketingData.
    /// </summary>
    public class Ticket
    {
        public string TicketId { get; set; }
        public string EventId { get; set; }
        public string EventName { get; set; }
    }
}
