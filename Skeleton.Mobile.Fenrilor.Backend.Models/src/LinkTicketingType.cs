namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Tickets through the link in the item's TicketingData.
    /// </summary>
    public class LinkTicketingType : AbsTicketingType
    {
    }
}
