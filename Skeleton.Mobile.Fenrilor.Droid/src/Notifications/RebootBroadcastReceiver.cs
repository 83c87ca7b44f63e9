/*
 * Reschedules upcoming notifications when the device finishes booting, because AlarmManager alarms
 * do not survive a reboot. It first sets up Device.Instance if nothing in this process has done
 * so, then logs the start. It loads the upcoming notifications from the backend
 * NotificationManager and passes each one to Helpers.ScheduleNotification. Any exception goes to
 * the error log.
 */
using System;
using Android.App;
using Android.Content;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Droid.Notifications
{
    [BroadcastReceiver(Enabled = true, Exported = true, Label = "Reboot Broadcast Receiver")]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class RebootBroadcastReceiver : BroadcastReceiver
    {
        public override async void OnReceive(Context context, Intent intent)
        {
            // The boot broadcast can start the process without SplashScreen, which is where
            // Device.Instance is otherwise created, so it is created here before ErrorLog and the
            // backend are used.
            if (!Device.IsDeviceInitialized)
            {
                Device.Instance = new Framework.Device.Droid.Device(context, System.Reflection.Assembly.GetExecutingAssembly());
            }
            try
            {
                await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Log,
                            "RebootBroadcastReceiver started after restart.",
                            "Notifications are to be scheduled.", false);

                AlarmManager alarmManager = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);

                var activeNotifications = await new Backend.Managers.NotificationManager().GetAllUpcomingNotifications();

                foreach (Backend.DataAccess.Database.Models.Notification activeNotification in activeNotifications)
                {
                    await alarmManager.ScheduleNotification(activeNotification);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, ex);
            }
        }
    }
}
