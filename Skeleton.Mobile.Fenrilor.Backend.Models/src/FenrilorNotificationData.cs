namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Content of a push or local notification.
    /// </summary>
    public class FenrilorNotificationData
    {
        public NotificationMessageType MessageType { get; set; }
        public int? EntityId { get; set; }
        /// <summary>
        /// A ScheduleItemType as a number.
        /// </summary>
        public int? EventType { get; set; }
    }
}
