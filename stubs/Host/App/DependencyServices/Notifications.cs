// Stands in for the Android head's notifications (the local reminders scheduled with the alarm manager, and the
// registration for push news): the scheduled reminders are kept by id for the host's `reminders` command;
// notifications are allowed, as an app's are on a phone until the person turns them off.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Host.App.DependencyServices
{
    public class Notifications : INotifications
    {
        private static readonly SortedDictionary<int, Notification> scheduled = new SortedDictionary<int, Notification>();

        public Task<bool> RequestPermission()
        {
            return Task.FromResult(true);
        }

        public Task CancelByNotificationId(int notificationId)
        {
            lock (scheduled)
            {
                scheduled.Remove(notificationId);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A notification sent again with its id replaces the one scheduled, as its alarm does.
        /// </summary>
        public Task Send(Notification notification)
        {
            lock (scheduled)
            {
                scheduled[notification.NotificationId] = notification;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// As the Android head at its start with news on: the device is registered for push notifications.
        /// </summary>
        public void RegisterToPushNotificationNews()
        {
            if (BackendConfigurationFactory.IsNotificationsEnabled)
            {
                UserManager.Instance.RegisterDevice(CancellationToken.None);
            }
        }

        /// <summary>
        /// The reminders scheduled, one a line, with what tapping each would start the app with.
        /// </summary>
        public static string List()
        {
            lock (scheduled)
            {
                if (scheduled.Count == 0)
                {
                    return "No reminders are scheduled.";
                }
                return string.Join("\n", scheduled.Values.Select(n =>
                    $"Reminder {n.NotificationId} at {n.FireDateTime:yyyy-MM-dd HH:mm}: {n.Title} · {n.Message} (--notification {n.MessageType} {n.EntityId} {n.EventType})"));
            }
        }
    }
}
