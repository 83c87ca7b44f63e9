/*
 * Schedules local notifications through AlarmManager and shows them when the alarm fires. Helpers
 * packs a notification's fields into the extras of an explicit broadcast Intent. It wraps that
 * Intent in a PendingIntent whose request code is the notification id and hands it to AlarmManager
 * at the fire time in Unix milliseconds. When the alarm goes off, AlarmBroadcastReceiver reads the
 * same extras back through Helpers' extension getters and posts a notification whose tap
 * relaunches the app with ObjectId, EventType and MessageType extras. The key constants in Helpers
 * are the only link between writer and reader.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using AndroidX.Core.App;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Droid.Notifications
{
    [BroadcastReceiver(Enabled = true, Exported = false, Label = "Notifications Broadcast Receiver")]
    public class AlarmBroadcastReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Called when the alarm's PendingIntent fires; the context argument is not used, and all
        /// work goes through Application.Context.
        /// </summary>
        public override void OnReceive(Context context, Intent intent)
        {
            CreateAndShowNotification(intent);
        }

        private void CreateAndShowNotification(Intent intent)
        {
            // Missing extras fall back to the getters' defaults: -1 for both ids, 0 for the event
            // type, false for vibrate and null for the strings.
            var notificationId = intent.NotificationId();
            var eventId = intent.EventId();
            var eventType = intent.EventType();
            var messageType = intent.MessageType();
            var title = intent.Title();
            var message = intent.Message();
            var vibrate = intent.Vibrate();
            var channelId = intent.ChannelId();

            // Opens the package's launcher activity in a fresh task. The extras use the same keys
            // EvFcmMessagingService.AddDataToIntent writes for push notifications, so taps on
            // local and push notifications reach the app in the same form, with ids as strings.
            Intent open = Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(Application.Context.PackageName);
            open.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            open.PutExtra("ObjectId", eventId.ToString());
            open.PutExtra("EventType", eventType.ToString());
            open.PutExtra("MessageType", messageType);

            Notification.Builder builder;

            // Below API 26 there are no channels, so defaults, priority, sound and vibration are
            // set on the notification itself. From 26 on, the builder only gets channelId and the
            // vibrate flag is not applied.
            if((int)global::Android.OS.Build.VERSION.SdkInt < 26)
            {
                builder = new Notification.Builder(Application.Context).
                SetDefaults(NotificationDefaults.All).
                SetPriority((int)NotificationPriority.Default).
                SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));

                if (vibrate)
                {
                    // Alternating off and on durations in milliseconds.
                    builder.SetVibrate(new long[] { 500, 500, 500, 500 });
                }
            }
            else
            {
                builder = new Notification.Builder(Application.Context, channelId);
            }

            // The content PendingIntent uses notificationId as its request code, so each
            // notification keeps its own. OneShot lets a tap fire it once, and AutoCancel removes
            // the notification when it is tapped.
            builder.SetSmallIcon(2131165602).
                SetLargeIcon(BitmapFactory.DecodeResource(Application.Context.Resources, 2131492864)).
                SetContentTitle(title).
                SetContentText(message).
                SetAutoCancel(true).
                SetContentIntent(Android.App.TaskStackBuilder.Create(Application.Context).
                    AddNextIntent(open).GetPendingIntent(notificationId, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable));

            Notification notification = builder.Build();

            // Posting with an id that is already shown replaces that notification instead of
            // adding a second one.
            NotificationManagerCompat.From(Application.Context).Notify(notificationId, notification);
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// Keys shared by ToPendingIntent and the getters below; renaming one stops alarms already
        /// scheduled under the old key from being read back.
        /// </summary>
        const string NotificationIdKey = "id";
        const string EventIdKey = "eventId";
        const string EventTypeKey = "eventType";
        const string MessageTypeKey = "messageType";
        const string TitleKey = "title";
        const string MessageKey = "message";
        const string VibrateKey = "vibrate";
        const string ChannelIdKey = "channelId";

        /// <summary>
        /// Extras take no part in PendingIntent matching, so the receiver class plus the id used as
        /// request code identify the alarm. UpdateCurrent makes a later call with the same id
        /// overwrite the stored extras instead of keeping the old ones.
        /// </summary>
        public static PendingIntent ToPendingIntent(int id,
            int eventId,
            int eventType,
            string messageType,
            string title,
            string message,
            bool vibrate,
            string channelId)
        {
            var intent = new Intent(Android.App.Application.Context, typeof(AlarmBroadcastReceiver))
                .PutExtra(NotificationIdKey, id);
            intent.PutExtra(EventIdKey, eventId);
            intent.PutExtra(EventTypeKey, eventType);
            intent.PutExtra(TitleKey, title);
            intent.PutExtra(MessageKey, message);
            intent.PutExtra(MessageTypeKey, messageType);
            intent.PutExtra(VibrateKey, vibrate);
            intent.PutExtra(ChannelIdKey, channelId);

            return PendingIntent.GetBroadcast(Android.App.Application.Context, id, intent,
                GetPendingIntentFlags() | PendingIntentFlags.UpdateCurrent);
        }

        /// <summary>
        /// Produces a PendingIntent that matches one built by ToPendingIntent with the same id,
        /// because only extras differ and they are ignored in matching. Without UpdateCurrent it
        /// leaves the stored extras untouched.
        /// </summary>
        public static PendingIntent GetNotificationPendingIntent(int id)
        {
            var intent = new Intent(Application.Context, typeof(AlarmBroadcastReceiver))
                .PutExtra(NotificationIdKey, id);

            return PendingIntent.GetBroadcast(Android.App.Application.Context, id, intent,
                GetPendingIntentFlags());
        }

        public static int NotificationId(this Intent intent) => intent.GetIntExtra(NotificationIdKey, -1);
        public static int EventId(this Intent intent) => intent.GetIntExtra(EventIdKey, -1);
        public static int EventType(this Intent intent) => intent.GetIntExtra(EventTypeKey, 0);
        public static string MessageType(this Intent intent) => intent.GetStringExtra(MessageTypeKey);
        public static string Title(this Intent intent) => intent.GetStringExtra(TitleKey);
        public static string Message(this Intent intent) => intent.GetStringExtra(MessageKey);
        public static bool Vibrate(this Intent intent) => intent.GetBooleanExtra(VibrateKey, false);
        public static string ChannelId(this Intent intent) => intent.GetStringExtra(ChannelIdKey);

        /// <summary>
        /// Converts the time to UTC (Local and Unspecified kinds are treated as local time) and
        /// shifts it back by the 62,135,596,800 seconds between DateTime.MinValue and the Unix
        /// epoch. It then divides the ticks by 10,000 per millisecond. Example: one second after
        /// the epoch gives 1000.
        /// </summary>
        public static long GetEpochMills(DateTime sendTime)
        {
            var notifyTimeUtc = sendTime.ToUniversalTime();
            var epochDifferenceSecs = (new DateTime(1970, 1, 1) - DateTime.MinValue).TotalSeconds;
            return (notifyTimeUtc.AddSeconds(-epochDifferenceSecs).Ticks / TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// Runs synchronously and returns a finished Task. RtcWakeup reads the time as wall-clock
        /// milliseconds and wakes the device. From API 23, SetExactAndAllowWhileIdle fires at the
        /// exact time even while the device is idle; older versions use Set.
        /// </summary>
        public static System.Threading.Tasks.Task ScheduleNotification(
            this AlarmManager alarmManager,
            Backend.DataAccess.Database.Models.Notification notification)
        {
            var epoch = GetEpochMills(notification.FireDateTime);
            var pendingIntent = ToPendingIntent(
                id: notification.NotificationId,
                eventId: notification.EntityId,
                eventType: notification.EventType,
                messageType: notification.MessageType,
                title: notification.Title,
                message: notification.Message,
                vibrate: notification.Vibrate,
                channelId: notification.ChannelId);

            if((int)global::Android.OS.Build.VERSION.SdkInt >= 23)
                alarmManager.SetExactAndAllowWhileIdle(AlarmType.RtcWakeup, System.Convert.ToInt64(epoch), pendingIntent);
            else
                alarmManager.Set(AlarmType.RtcWakeup, System.Convert.ToInt64(epoch), pendingIntent);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// The Immutable flag exists only from API 23, so older versions get OneShot alone.
        /// </summary>
        private static PendingIntentFlags GetPendingIntentFlags()
        {
            return (int)global::Android.OS.Build.VERSION.SdkInt < 23
                ? PendingIntentFlags.OneShot
                : PendingIntentFlags.OneShot | PendingIntentFlags.Immutable;
        }
    }
}
