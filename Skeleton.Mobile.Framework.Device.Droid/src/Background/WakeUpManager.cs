/*
 * Schedules and cancels alarms that broadcast back to this receiver class, and runs a shared
 * callback when such a broadcast arrives. SetWakeUp builds an explicit intent for this class,
 * optionally adds dictionary extras, and passes it to the overload taking an Intent. CancelWakeUp
 * rebuilds an equal intent under the same request code to remove the alarm. Both need the
 * constructor's context, while OnReceive uses the context Android passes in.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Skeleton.Mobile.Framework.Device.Droid.Intents;
using System;
using System.Collections.Generic;

namespace Skeleton.Mobile.Framework.Device.Droid.Background
{
    [BroadcastReceiver]
    public partial class WakeUpManager : BroadcastReceiver
    {
        #region Instance Variables

        private Context context;
        // The Action to be performed when the broadcastreceiver receives the broadcast.
        private static Action<Context, Intent> onReceiveAction;

        readonly DateTime JAN1ST1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #endregion

        /// <summary>
        /// Lets the platform construct the receiver to deliver a broadcast; context stays unset
        /// here.
        /// </summary>
        public WakeUpManager() { }
        public WakeUpManager(Context context)
        {
            this.context = context;
        }

        public void SetWakeUp(DateTime wakeUpTime, Action<Context, Intent> onReceiveAction, int requestCode, Dictionary<string, object> data)
        {
            Intent intent = new Intent(context, Class);
            IntentAssistant.AddDictionaryToIntent(intent, data);
            SetWakeUp(wakeUpTime, onReceiveAction, requestCode, intent);
        }

        public void SetWakeUp(DateTime wakeUpTime, Action<Context, Intent> onReceiveAction, int requestCode)
        {
            Intent intent = new Intent(context, Class);
            SetWakeUp(wakeUpTime, onReceiveAction, requestCode, intent);
        }

        public void CancelWakeUp(int requestCode)
        {
            // Intent matching ignores extras, so an extra-free intent with the same class and
            // request code matches the scheduled one.
            Intent intent = new Intent(context, Class);

            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, requestCode, intent, GetPendingIntentFlags());

            using (AlarmManager alarm = (AlarmManager)this.context.GetSystemService(Context.AlarmService))
                alarm.Cancel(pendingIntent);
        }

        /// <summary>
        /// Gives Unix epoch milliseconds; Local or Unspecified kinds are converted as local time
        /// first, e.g. 1970-01-01 00:00:01 UTC gives 1000.
        /// </summary>
        protected long TimeInMilis(DateTime input)
        {
            if (input.Kind != DateTimeKind.Utc)
                input = input.ToUniversalTime();

            return (long)(input - JAN1ST1970).TotalMilliseconds;
        }

        /// <summary>
        /// This method is only called when the reciever gets the broadcast - in this case the alarm has just got triggered
        /// </summary>
        /// <param name="context">App context</param>
        /// <param name="intent">Intent of the receiving app</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // A broadcast arriving with no callback registered does nothing.
            if (onReceiveAction != null)
                onReceiveAction(context, intent);
        }
        private static PendingIntentFlags GetPendingIntentFlags()
        {
            // The Immutable flag exists only from API 23 (M), so older versions get OneShot alone.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                return PendingIntentFlags.OneShot;
            }

            return PendingIntentFlags.OneShot | PendingIntentFlags.Immutable;
        }
    }
}
