// Stands in for the Android head's notifications (the local reminders scheduled with the alarm manager, and the
// registration for push news): the scheduled reminders are kept by id, in a file as the phone keeps its alarms
// across starts, for the host's `reminders` command; notifications are allowed, as an app's are on a phone until
// the person turns them off.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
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
        private static readonly object Sync = new object();
        private static SortedDictionary<int, Notification> scheduled;

        /// <summary>
        /// The file the scheduled reminders are kept in.
        /// </summary>
        public static string StorageFile { get; set; }

        public Task<bool> RequestPermission()
        {
            return Task.FromResult(true);
        }

        public Task CancelByNotificationId(int notificationId)
        {
            lock (Sync)
            {
                if (Scheduled().Remove(notificationId))
                {
                    Save();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// A notification sent again with its id replaces the one scheduled, as its alarm does.
        /// </summary>
        public Task Send(Notification notification)
        {
            lock (Sync)
            {
                Scheduled()[notification.NotificationId] = notification;
                Save();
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
            lock (Sync)
            {
                if (Scheduled().Count == 0)
                {
                    return "No reminders are scheduled.";
                }
                return string.Join("\n", Scheduled().Values.Select(n =>
                    $"Reminder {n.NotificationId} at {n.FireDateTime:yyyy-MM-dd HH:mm}: {n.Title} · {n.Message} (--notification {n.MessageType} {n.EntityId} {n.EventType})"));
            }
        }

        private static SortedDictionary<int, Notification> Scheduled()
        {
            return scheduled = scheduled ?? (File.Exists(StorageFile) ? JsonSerializer.Deserialize<SortedDictionary<int, Notification>>(File.ReadAllText(StorageFile)) : new SortedDictionary<int, Notification>());
        }

        private static void Save()
        {
            File.WriteAllText(StorageFile, JsonSerializer.Serialize(scheduled));
        }
    }
}
