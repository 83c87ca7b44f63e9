/*
 * Schedules and removes local event-reminder notifications, keeping a database record for each
 * alongside the one handed to the platform service. RefreshNotifications rebuilds everything: it
 * clears every stored reminder, then creates one for each future item in the user's schedule,
 * using the lead time from settings. Creation saves the record first and sends what the save
 * returns. Deletion looks the record up by event or id, cancels it on the platform and then
 * deletes the row. Each operation that touches notifications first requests permission.
 */
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Tools.Notifications
{
    public static class NotificationFactory
    {
        public const string EventsChannelId = "Fenrilor.EventsChannel";

        /// <summary>
        /// Maps a message type name back to the enum; matching is case-sensitive, a numeric string
        /// also parses, and anything else throws.
        /// </summary>
        public static NotificationMessageType ParseMessageType(string stringType)
        {
            if (Enum.TryParse(stringType, out NotificationMessageType notificationType))
            {
                return notificationType;
            }

            throw new Exception("Unknown EventType");
        }

        internal static async Task RefreshNotifications()
        {
            await CrossNotifications.Current.RequestPermission();

            // Everything is cleared before the lead time is checked, so with reminders turned off
            // a refresh only removes existing ones.
            await CancelAll();
            var minutesBeforeEvent = GetMinutesBeforeEvent();

            var myScheduleItemViewModels = await FenrilorItemsTools.GetMyScheduleItemsList(null);

            if (minutesBeforeEvent != null)
            {
                foreach (var eventModel in myScheduleItemViewModels)
                {
                    // Past items are skipped here and again inside CreateNotification.
                    if (eventModel.OrderDate > DateTime.Now)
                    {
                        // The lead time is passed in, so each call skips re-reading the setting.
                        await CreateNotification(eventModel, minutesBeforeEvent);
                    }
                }
            }
        }
        internal static Task DeleteNotificationByEventInfo(IScheduleItemViewModel viewModel)
        {
            return DeleteNotificationByEventInfo(viewModel.Id, viewModel.Type);
        }

        /// <summary>
        /// Vymaže notifikaci z databaze a u eventu kde je nastavena.
        /// </summary>
        internal static async Task DeleteNotificationByEventInfo(int eventId, ScheduleItemType eventType)
        {
            await CrossNotifications.Current.RequestPermission();

            var notificationManager = new NotificationManager();
            using (new ManagerAssistant(null, notificationManager))
            {
                var notification = await notificationManager.GetNotification(eventId, eventType);
                // Nothing happens when the event has no stored reminder.
                if (notification != null)
                {
                    // The platform reminder is cancelled before its record is deleted, since the
                    // id comes from that record.
                    await CrossNotifications.Current.CancelByNotificationId(notification.NotificationId);
                    await notificationManager.DeleteNotification(notification.NotificationId);
                }
            }
        }

        /// <summary>
        /// Vymaže notifikaci z databaze a u eventu kde je nastavena.
        /// </summary>
        public static async Task DeleteNotificationById(int notificationId, bool onlyFromDb = false)
        {
            await CrossNotifications.Current.RequestPermission();

            var notificationManager = new NotificationManager();
            using (new ManagerAssistant(null, notificationManager))
            {
                // onlyFromDb leaves the platform reminder in place and only drops the record.
                if (!onlyFromDb)
                    await CrossNotifications.Current.CancelByNotificationId(notificationId);

                await notificationManager.DeleteNotification(notificationId);
            }
        }

        internal static async Task CreateNotification(IScheduleItemViewModel notificationEvent, int? minutesBeforeEvent = null)
        {
            if (notificationEvent.OrderDate < DateTime.Now)
            {
                return;
            }
            // A missing lead time is read from settings; if reminders are off there too, nothing
            // is scheduled, though permission is still requested.
            if (minutesBeforeEvent == null)
            {
                minutesBeforeEvent = GetMinutesBeforeEvent();
            }
            await CrossNotifications.Current.RequestPermission();

            if (minutesBeforeEvent != null)
            {
                // Example: an event ordered at 18:00 with a 15-minute lead time fires at 17:45.
                var fireDateTime = notificationEvent.OrderDate.AddMinutes(-minutesBeforeEvent.Value);

                // MessageType is the enum member's name, so ParseMessageType maps it back to
                // EventReminder; EventType stores the schedule item type as its integer value.
                var data = new Notification
                {
                    Title = notificationEvent.NotificationTitle,
                    EntityId = notificationEvent.Id,
                    EventType = (int) notificationEvent.Type,
                    MessageType = "EventReminder",
                    Message = notificationEvent.NotificationMessage,
                    Vibrate = true,
                    FireDateTime = fireDateTime,
                    ChannelId = EventsChannelId
                };

                var notificationManager = new NotificationManager();
                using (new ManagerAssistant(null, notificationManager))
                {
                    // The saved record replaces data, so the platform and later cancellations by
                    // NotificationId work from the same saved record.
                    data = await notificationManager.SaveNotification(data);
                }

                await CrossNotifications.Current.Send(data);
            }
        }

        private static async Task CancelAll()
        {
            await CrossNotifications.Current.RequestPermission();

            var notificationManager = new NotificationManager();
            using (new ManagerAssistant(null, notificationManager))
            {
                var allNotifs = await notificationManager.GetAllNotifications();

                // A null or empty list leaves both the platform and the database untouched.
                if (allNotifs != null && allNotifs.Count > 0)
                {
                    foreach (var notif in allNotifs)
                    {
                        await CrossNotifications.Current.CancelByNotificationId(notif.NotificationId);
                    }

                    await notificationManager.DeleteAllNotifications();
                }
            }
        }

        private static int? GetMinutesBeforeEvent()
        {
            var notificationId = SettingsManager.Instance.LoadNotificationTimeId();

            // The stored setting counts minutes before the event, with -1 meaning reminders are
            // off; e.g. 30 gives a 30-minute lead and -1 gives null.
            if (notificationId != -1)
            {
                return notificationId;
            }

            return null;
        }
    }
}
