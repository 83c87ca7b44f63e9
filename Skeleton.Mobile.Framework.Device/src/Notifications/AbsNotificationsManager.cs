/*
 * Declares platform removal of notifications: all of them, by type and optional entity id, or by
 * cross-link.
 */
namespace Skeleton.Mobile.Framework.Device.Notifications
{
    public abstract class AbsNotificationsManager
    {
        public abstract void RemoveAllNotifications();

        public abstract void RemoveNotification(string type, int? entityId);

        public abstract void RemoveNotification(string crossLink);
    }
}
