/*
 * Sets up app-wide resources and language, shows a splash page, and later replaces it with the
 * root page. Both constructors set the experimental Expander flag, load the XAML, add a truncation
 * resource picked by Android SDK level, and apply the saved language. The parameterless one then
 * clears four checked flags in SettingsManager. The notification one logs an analytics event and
 * turns the notification into a navigation bundle. SplashScreenPage receives that bundle, or null,
 * and StartNavigation later swaps in the root page for it. Lifecycle overrides report start,
 * background and foreground to ErrorLog, and refresh tickets on start and resume.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Error;

using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor
{
    public partial class App : Application
    {
        /// <summary>
        /// Returned by GetFontResource when the key is missing or its value is not a string.
        /// </summary>
        private const string DefaultFont = "FontAwesome5Pro-Regular";

        public static NotificationCenter NotificationCenter = new NotificationCenter();

        public static bool IsRunningLollipopOrOlder()
        {
            // True only on Android at SDK 22 (Android 5.1) or lower, so iOS always gets false.
            if (Device.RuntimePlatform == Device.Android && Framework.Device.Device.Instance.CurrentDeviceManager.SdkInt <= 22)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows a plain dialog from any thread; it is opened on the main thread.
        /// </summary>
        public static void SafeDialog(string title, string message)
        {
            Device.BeginInvokeOnMainThread(() => Framework.Device.Device.Instance.Dialogs.ShowDialog(title, message));
        }

        public static string GetFontResource(string key)
        {
            // The type check is an exact match, so a value of any other type counts as missing and
            // still triggers the dialog and log in TryGetResource.
            if (TryGetResource(key, out var value, typeof(string)))
            {
                return (string)value;
            }

            return DefaultFont;
        }

        private static bool TryGetResource(string key, out object output, Type type = null)
        {
            if (Application.Current.Resources.TryGetValue(key, out output))
            {
                if (type == null || output.GetType() == type)
                {
                    return true;
                }
            }

            // Reached both when the key is absent and when the stored value's type differs. The
            // user sees a dialog, a message is logged, and the method returns false.
            var errorMessage = $"Resource key: \"{key}\" was not found in app resources";
            Framework.Device.Device.Instance.Dialogs.ShowDialog(string.Empty, errorMessage);
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Message, errorMessage);
            return false;
        }

        public App()
        {
            // Set first, before InitializeComponent builds anything from XAML.
            Device.SetFlags(new[] { "Expander_Experimental" });

            InitializeComponent();
            // Added in code rather than XAML because the value depends on the device. XAML that
            // uses SafeTailTruncation resolves it from here.
            InitDynamicStaticResources();
            CheckLanguage();

            // These flags are cleared only on a plain launch. The notification constructor leaves
            // them as they are.
            SettingsManager.Instance.ClearPublicDataChecked();
            SettingsManager.Instance.ClearCustomPagesChecked();
            SettingsManager.Instance.ClearPrivateDataChecked();
            SettingsManager.Instance.ClearNewsChecked();

            // A null bundle gives the splash no specific target to open.
            Current.MainPage = new NavigationPage(new SplashScreenPage(null));
        }

        public App(FenrilorNotificationData fenrilorNotificationData)
        {
            Device.SetFlags(new[] { "Expander_Experimental" });

            InitializeComponent();
            InitDynamicStaticResources();
            CheckLanguage();

            string itemType;
            // Without an event type, the analytics item type falls back to the name of None.
            if (fenrilorNotificationData != null && fenrilorNotificationData.EventType != null)
            {
                itemType = Enum.GetName(typeof(ScheduleItemType), fenrilorNotificationData.EventType);
            }
            else
            {
                itemType = ScheduleItemType.None.ToString();
            }

            // Nothing is logged when no analytics service is registered. With null notification
            // data, the id and message-type values are null.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("NotificationClicked", new Dictionary<string, string>
            {
                { FirebaseAnalyticsParameterName.ItemId, fenrilorNotificationData?.EntityId.ToString() },
                { FirebaseAnalyticsParameterName.ItemType, itemType },
                { FirebaseAnalyticsParameterName.NotificationType, fenrilorNotificationData?.MessageType.ToString() },
            });

            var bundle = NavigationBundleFactory.BundleFromNotification(fenrilorNotificationData);
            Current.MainPage = new NavigationPage(new SplashScreenPage(bundle));
        }

        private void InitDynamicStaticResources()
        {
            // NoWrap on old Android, TailTruncation everywhere else.
            if(IsRunningLollipopOrOlder())
                this.Resources.Add("SafeTailTruncation", LineBreakMode.NoWrap);
            else
                this.Resources.Add("SafeTailTruncation", LineBreakMode.TailTruncation);
        }

        public async Task StartNavigation(NavigationBundle bundle = null)
        {
            var app = Current;
            // Replaces the whole page stack, splash included, with the root page built for the
            // bundle.
            app.MainPage = await RootPage.GetRootPage(bundle);
        }

        public async Task StartNavigation(FenrilorNotificationData fenrilorNotificationData)
        {
            await StartNavigation(NavigationBundleFactory.BundleFromNotification(fenrilorNotificationData));
        }

        private void CheckLanguage()
        {
            var language = SettingsManager.Instance.LoadLanguage();
            // The saved language code must be a culture name that CultureInfo accepts.
            Framework.Device.Device.Instance.LanguageManager.SetApplicationLanguage(new CultureInfo(language.Code));
        }

        protected override async void OnStart()
        {
            await ErrorLog.Instance.AppStarted();
            // The ticket refresh starts only after the start event has been logged.
            EventiveManager.TryRefreshMyTickets();
        }

        protected override async void OnSleep()
        {
            await ErrorLog.Instance.AppGoToBackground();
        }

        protected override async void OnResume()
        {
            await ErrorLog.Instance.AppGoToForegroud();
            EventiveManager.TryRefreshMyTickets();
        }

        private void ListItemTapped(object sender, EventArgs e)
        {
            var tappedEvArgs = e as TappedEventArgs;
            if (tappedEvArgs != null)
            {
                // Only taps whose parameter is a schedule item open a detail view. Other
                // parameters are ignored.
                if (tappedEvArgs.Parameter is IScheduleItemViewModel scheduleItemViewModel)
                {
                    scheduleItemViewModel.OpenDetail();
                }
            }
        }
    }
}
