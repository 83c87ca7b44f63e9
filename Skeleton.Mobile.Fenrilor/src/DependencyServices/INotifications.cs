/*
 * Declares a notification service that requests permission with a bool result, sends a stored
 * Notification, cancels one by integer id, and registers for push news.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface INotifications
    {
        Task<bool> RequestPermission();
        Task CancelByNotificationId(int notificationId);
        Task Send(Notification notification);
        void RegisterToPushNotificationNews();
    }
}
