// Stands in for the Android notifications manager (the status bar): the host shows none, so there is
// nothing to remove.
using Skeleton.Mobile.Framework.Device.Notifications;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    public class NotificationsManager : AbsNotificationsManager
    {
        public override void RemoveAllNotifications()
        {
        }

        public override void RemoveNotification(string type, int? entityId)
        {
        }

        public override void RemoveNotification(string crossLink)
        {
        }
    }
}
