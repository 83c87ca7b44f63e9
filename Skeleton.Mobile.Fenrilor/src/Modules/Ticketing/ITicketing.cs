/*
 * Declares async ticket buying and cancelling with bool results, an enabled flag and an optional
 * id.
 */
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Modules.Ticketing
{
    public interface ITicketing
    {
        Task<bool> BuyTicket();

        Task<bool> CancelTicket();

        bool IsTicketingEnabled { get; }

        int? TicketingId { get; }
    }
}
