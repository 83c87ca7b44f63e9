// Stands in for the Android head's start of the app: SplashScreen opens the database, then MainActivity makes
// the app, from the extras of a tapped notification when the host was given one (--notification), or else after
// registering or unregistering the device for news, and loads it; and Firebase's first push token.
using System.Threading;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.AccountStorage;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Host.App;
using Skeleton.Mobile.Fenrilor.Host.App.DependencyServices;
using Skeleton.Mobile.Fenrilor.Host.Screen;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;

namespace Skeleton.Mobile.Fenrilor.Host
{
    public static partial class Program
    {
        /// <summary>
        /// Loads the app on the UI thread, as the Android head does.
        /// </summary>
        private static void StartApp()
        {
            Platform.PageShown += JsApiPageRenderer.Attach;
            PageReader.PageAddress = JsApiPageRenderer.Address;
            TextScreen.Commands["js"] = JsApiPageRenderer.Command;
            TextScreen.Commands["reminders"] = (page, rest) => Notifications.List();

            Ui.Post(async _ =>
            {
                await Database.InitializeDatabase();

                string[] notification = Options.Notification;
                if (notification != null && !string.IsNullOrEmpty(notification[0]))
                {
                    int entityId = int.Parse(notification[1]);
                    int eventType = int.Parse(notification[2]);
                    var data = new FenrilorNotificationData() { EntityId = entityId > -1 ? (int?)entityId : null, EventType = eventType > -1 ? (int?)eventType : null, MessageType = NotificationFactory.ParseMessageType(notification[0]) };
                    Platform.LoadApplication(new Fenrilor.App(data));
                    return;
                }

                if (SettingsManager.Instance.LoadPushNotificationNews())
                {
                    if (BackendConfigurationFactory.IsNotificationsEnabled)
                    {
                        UserManager.Instance.RegisterDevice(CancellationToken.None);
                    }
                }
                else
                {
                    UserManager.Instance.UnregisterDevice(CancellationToken.None);
                }

                Platform.LoadApplication(new Fenrilor.App());

                // Firebase's part: the first start gets a push token, which the head's instance-id service
                // hands to UserManager.
                if (string.IsNullOrEmpty(await SecureStore.LoadPushToken()))
                {
                    await UserManager.Instance.RefreshDeviceRegistration("host-" + System.Guid.NewGuid().ToString("N"), CancellationToken.None);
                }
            }, null);
        }
    }
}
