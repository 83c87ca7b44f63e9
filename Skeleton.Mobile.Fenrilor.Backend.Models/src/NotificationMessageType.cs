/*
 * Kind of notification carried in FenrilorNotificationData.MessageType.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public enum NotificationMessageType
    {
        EventReminder,
        News
    }
}
