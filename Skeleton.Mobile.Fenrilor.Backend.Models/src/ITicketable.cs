namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public interface ITicketable
    {
        /// <summary>
        /// ID of the ticketing type in Schedule.Ticketings; null when there is no ticketing.
        /// </summary>
        int? TicketingId { get; }
        string TicketingData { get; }
        bool IsBought { get; set; }
    }
}
