/*
 * Handles Firebase Cloud Messaging through the framework's generic FcmMessagingService. Incoming
 * RemoteMessage data is parsed into FenrilorNotificationData, and App.NotificationCenter decides
 * whether to show it and processes it. The tap intent gets ObjectId, EventType and MessageType
 * extras under the same keys AlarmBroadcastReceiver uses for local notifications. A refreshed
 * token is logged and then registered with UserManager.
 */
using System;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Skeleton.Mobile.Fenrilor.Backend;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Droid.MainPage;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Framework.Controls.Droid.PushNotification.Services;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Droid.Services
{
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class EvFcmMessagingService : FcmMessagingService<FenrilorNotificationData>
    {
        protected override Type MainActivityType => typeof(MainActivity);

        protected override int DefaultNotificationSmallIconResource => 2131492865;

        // The same large icon value that AlarmBroadcastReceiver decodes for local notifications.
        protected override int DefaultNotificationLargeIconResource => 2131492864;

        protected override AbsConfigurationFactory ConfigurationFactory => new FenrilorConfigurationFactory();

        protected override async System.Threading.Tasks.Task<bool> CanShowNotification(FenrilorNotificationData data)
        {
            return App.NotificationCenter.CanShowNotification(data);
        }

        protected override async System.Threading.Tasks.Task ProcessNotification(FenrilorNotificationData data)
        {
            App.NotificationCenter.ProcessNotification(data);
        }

        protected override Intent AddDataToIntent(Intent intent, FenrilorNotificationData data)
        {
            var resultIntent = base.AddDataToIntent(intent, data);
            // Values go in as strings, and ObjectId and EventType are added only when present, so
            // whatever reads these extras must treat those two as optional.
            resultIntent.PutExtra("MessageType", data.MessageType.ToString());

            if (data.EntityId.HasValue)
            {
                resultIntent.PutExtra("ObjectId", data.EntityId.Value.ToString());
            }

            if (data.EventType.HasValue)
            {
                resultIntent.PutExtra("EventType", data.EventType.Value.ToString());
            }

            return resultIntent;
        }

        protected override async System.Threading.Tasks.Task<FenrilorNotificationData> LoadNotificationData(RemoteMessage data)
        {
            var resultData = await base.LoadNotificationData(data);

            // MessageType is read from every payload, while ObjectId and EventType are optional: a
            // missing or non-integer value becomes null. For example, "42" gives 42 and "x" gives
            // null.
            resultData.MessageType = NotificationFactory.ParseMessageType(data.Data["MessageType"]);
            if (data.Data.ContainsKey("ObjectId") && int.TryParse(data.Data["ObjectId"], out int objectId))
            {
                resultData.EntityId = objectId;
            }
            else
            {
                resultData.EntityId = null;
            }

            if (data.Data.ContainsKey("EventType") && int.TryParse(data.Data["EventType"], out int eventType))
            {
                resultData.EventType = eventType;
            }
            else
            {
                resultData.EventType = null;
            }
            return resultData;
        }

        protected override string AppId => string.Empty;

        protected override async void RegisterDevice(string refreshedToken)
        {
            await ErrorLog.Instance.AddRecord(Framework.Error.Log.ErrorTypes.Log, "FCM Registration Token: " + refreshedToken, "PushRegistrationService.OnHandleIntent", "Registration Completed");
            // Registration runs after the token is logged and is passed CancellationToken.None, so
            // it cannot be cancelled from here.
            await UserManager.Instance.RegisterDevice(refreshedToken, System.Threading.CancellationToken.None);
        }
    }
}
