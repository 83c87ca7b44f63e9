/*
 * Ticket row keyed by the string TicketId, which callers must supply because it is not
 * auto-incremented.
 */
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    class EventiveTicket
    {
        [PrimaryKey]
        public string TicketId { get; set; }

        public string EventId { get; set; }

        public string EventName { get; set; }
    }
}
