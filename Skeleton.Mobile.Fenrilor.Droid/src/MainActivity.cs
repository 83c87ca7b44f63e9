/*
 * Android launch activity that sets up social login, platform services and notification channels
 * before loading the Forms application. OnCreate prepares Facebook and Google login before
 * base.OnCreate, then clears a private status bar height on Lollipop and later, creates or
 * refreshes the shared device wrapper, initialises Forms and ZXing, and registers notification
 * channels. If the launching intent carries a message type, the app starts with notification data
 * built from the intent extras. Otherwise device push registration follows the saved setting.
 * OnActivityResult sends Google sign-in results to GoogleManager and every other result to the
 * shared Facebook callback manager.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Auth.Api;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Droid.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Device.Droid.Permissions;
using Skeleton.Mobile.Framework.Error.Forms.Droid.GlobalExceptionHandling;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Droid.Extensions;
using System.Reflection;
using System.Threading;
using ErrorType = Skeleton.Mobile.Framework.Error.Log.ErrorTypes;

using Xamarin.Forms.Platform.Android;

namespace Skeleton.Mobile.Fenrilor.Droid
{
    [Activity(Theme = "@style/MainTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : ExceptionActivity
    {
        /// <summary>
        /// Static so OnActivityResult can reach it; every OnCreate replaces it with a new manager.
        /// </summary>
        public static Xamarin.Facebook.ICallbackManager CallbackManager;
        /// <summary>
        /// Assigned after base.OnCreate, so it refers to the most recently created activity.
        /// </summary>
        public static Activity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            // The tab bar and toolbar layouts are assigned before base.OnCreate so that setup can
            // use them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            CallbackManager = Xamarin.Facebook.CallbackManagerFactory.Create();
            GoogleManager.Init(this, BackendConfigurationFactory.AndroidGoogleClientId);
            FacebookManager.Init(this);

            base.OnCreate(bundle);

            Instance = this;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Reflection reads a private static field of FormsAppCompatActivity. Because the
                // field is static, the target passed to SetValue is ignored. If the field does not
                // exist, this step is skipped.
                var field = typeof(FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.Static | BindingFlags.NonPublic);

                if (field != null)
                {
                    field.SetValue(this, 0);
                }

                this.Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark)));
            }

            // The first creation builds the device wrapper from this activity and the executing
            // assembly. A later creation, such as a recreated activity, only points the existing
            // wrapper at the new context.
            if (!Framework.Device.Device.IsDeviceInitialized)
                Framework.Device.Device.Instance = new Framework.Device.Droid.Device(this, Assembly.GetExecutingAssembly());
            else
                (Framework.Device.Device.Instance as Framework.Device.Droid.Device).RefreshContext(this);

            Xamarin.Forms.Forms.Init(this, bundle);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            // register notification channels
            CreateNotificationChannels();

            string dataMsg = this.Intent.GetStringExtra("MessageType");
            if (!string.IsNullOrEmpty(dataMsg))
            {
                // A missing extra becomes -1, which maps to null below. For example, ObjectId "42"
                // with no EventType gives EntityId 42 and EventType null. int.Parse throws on a
                // non-numeric extra.
                int entityId = int.Parse(this.Intent.GetStringExtra("ObjectId") ?? "-1");
                int eventType = int.Parse(this.Intent.GetStringExtra("EventType") ?? "-1");
                ErrorLog.Instance.StartAddRecord(ErrorType.Test, string.Format("entityId: {0}, eventType: {1}, MessageType: {2}", entityId, eventType, dataMsg), "MainActivity.OnCreate", "Intent has ExtraData");
                var data = new FenrilorNotificationData() { EntityId = entityId > -1 ? (int?)entityId : null, EventType = eventType > -1 ? (int?)eventType : null, MessageType = Tools.Notifications.NotificationFactory.ParseMessageType(dataMsg) };

                ErrorLog.Instance.StartAddRecord(ErrorType.Test, string.Format("entityId: {0}, eventType: {1}, MessageType: {2}", data.EntityId, data.EventType, data.MessageType), "MainActivity.OnCreate", "Starting app with FenrilorNotificationData!");
                LoadApplication(new App(data));
                // Returning here skips the device registration logic below for notification
                // launches.
                return;
            }

            // With the saved opt-in set, the device registers only when notifications are enabled
            // in the configuration. With the opt-in cleared, it always unregisters.
            var pushNotificationNews = SettingsManager.Instance.LoadPushNotificationNews();
            if (pushNotificationNews)
            { 
                if (BackendConfigurationFactory.IsNotificationsEnabled)
                    UserManager.Instance.RegisterDevice(CancellationToken.None);
            }
            else
                UserManager.Instance.UnregisterDevice(CancellationToken.None);

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Forwards to the shared permissions manager so that pending permission requests
            // receive their outcome.
            PermissionsManager.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void CreateNotificationChannels()
        {
            this.CreateNotificationChannel("Fenrilor.EventsChannel", "Notification_EventChannelName".LocalizeResx(), "Notification_EventChannelDescription".LocalizeResx(), NotificationImportance.Default, NotificationVisibility.Public, null, true, true, true);
            // A second channel with id "0" and no description is registered next to the localized
            // events channel.
            this.CreateNotificationChannel("0", "Fenrilor", "", NotificationImportance.Default, NotificationVisibility.Public, null, true, true, true);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only the Google login request code is decoded as a Google sign-in result; any other
            // code goes to Facebook.
            if (requestCode == GoogleManager.GoogleLoginResultCode)
            {
                var authResult = Auth.GoogleSignInApi.GetSignInResultFromIntent(data);
                GoogleManager.Instance.HandleAuthResult(authResult);
            }
            else
            {
                MainActivity.CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }
    }
}
