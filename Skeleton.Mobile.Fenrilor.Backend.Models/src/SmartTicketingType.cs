namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class SmartTicketingType : AbsTicketingType
    {
        /// <summary>
        /// Format string: {0} user id, {1} badge id, {2} badge barcode, {3} TicketingId,
        /// {4} TicketingData, {5} TicketingBadgeID.
        /// </summary>
        public string Url { get; set; }
        public string CancelUrl { get; set; }
    }
}
