/*
 * Backs the settings screen, with three pickers: app language, alert time and whether push news is
 * allowed. The constructor matches stored settings to the list items. LoadDataInternal then
 * re-applies the alert time and decides which pickers are visible. Each setter saves its change
 * through SettingsManager. A language change also sets the app culture and, through
 * ChangeLanguageData, reloads each data set in a fixed order, rebuilds the root page and shows at
 * most one offline dialog. Manager calls are wrapped in ManagerAssistant using blocks that last
 * only as long as the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Data.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.AppModels;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.Views;
using System.Globalization;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Provides property bindings for "SettingsPage"
    /// </summary>
    internal class SettingsViewModel : CancellationViewModel
    {
        /// <summary>
        /// The ID is the value saved and compared with SettingsManager's stored alert time. The
        /// order matters: LoadDataInternal falls back to Times[0], the "none" item, when the stored
        /// ID matches no entry.
        /// </summary>
        public List<IDItem<int>> Times { get; } = new List<IDItem<int>>() 
        {
            new IDItem<int>(-1, "Settings_AlertNone".LocalizeResx()),
            new IDItem<int>(0, "Settings_AlertAtTime".LocalizeResx()),
            new IDItem<int>(5, "Settings_Alert5M".LocalizeResx()),
            new IDItem<int>(15, "Settings_Alert15M".LocalizeResx()),
            new IDItem<int>(30, "Settings_Alert30M".LocalizeResx()),
            new IDItem<int>(60, "Settings_Alert1H".LocalizeResx()),
            new IDItem<int>(120, "Settings_Alert2H".LocalizeResx()),
            new IDItem<int>(1440, "Settings_Alert1D".LocalizeResx())
        };
        /// <summary>
        /// The ID is the bool stored by SettingsManager. The constructor picks the item whose ID
        /// equals the stored flag, so the selection always comes from these two instances.
        /// </summary>
        public List<IDItem<bool>> PushNotificationNews { get; } = new List<IDItem<bool>>()
        {
            new IDItem<bool>(true, "Yes".LocalizeResx()),
            new IDItem<bool>(false, "No".LocalizeResx())
        };

        /// <summary>
        /// Filled lazily by the Languages getter and then reused, so every read returns the same
        /// list and the same Language instances.
        /// </summary>
        private List<Language> languages;
        private Language selectedLanguage;
        private IDItem<int> selectedTime;
        private IDItem<bool> selectedPushNotificationNews;
        /// <summary>
        /// Both visibility flags stay false until LoadDataInternal has read the allowed menu types.
        /// </summary>
        private bool isLanguagesVisible;
        private bool isPushNotificationNewsVisible;

        public SettingsViewModel() : base()
        {
            // Construction fails when no language is stored. Everything else on this screen
            // assumes one is present. The item of Languages is taken, as the picker and the setter
            // compare languages by reference.
            this.selectedLanguage = this.Languages.FirstOrDefault(x => x.Code == SettingsManager.Instance.LoadLanguage()?.Code);
            if (this.selectedLanguage == null)
            {
                throw new Exception("Language not found");
            }
            // Fields are written directly here, not through the setters, so building the view
            // model saves nothing and refreshes no notifications. SingleOrDefault leaves
            // selectedTime null when the stored ID is not in Times, and LoadDataInternal corrects
            // that later.
            int timeId = LoadNotificationTimeId();
            this.selectedTime = this.Times.SingleOrDefault(item => item.ID == timeId);
            bool pushNotificationNews = SettingsManager.Instance.LoadPushNotificationNews();
            this.selectedPushNotificationNews = this.PushNotificationNews.SingleOrDefault(item => item.ID == pushNotificationNews);
        }

        #region Bindings

        /// <summary>
        /// List of possible languages
        /// </summary>
        public List<Language> Languages
        {
            get
            {
                // The list is fetched once per view model. Replacing it would break the reference
                // match between selectedLanguage and the picker items.
                if (this.languages == null)
                {
                    this.languages = BackendConfigurationFactory.GetLanguageList();
                }
                return this.languages;
            }
        }

        /// <summary>
        /// Selected language
        /// </summary>
        public Language SelectedLanguage
        {
            get { return this.selectedLanguage; }
            set
            {
                // A null value is ignored, so a picker that clears its selection does not reset
                // the language. Assigning the same instance does nothing.
                if (this.selectedLanguage != value && value != null)
                {
                    this.selectedLanguage = value;

                    // The culture is applied before saving and reloading, so the
                    // "FilmList_Updating" text in ChangeLanguageData is localized with the new
                    // language.
                    Skeleton.Mobile.Framework.Device.Device.Instance.LanguageManager.SetApplicationLanguage(new CultureInfo(this.selectedLanguage.Code));

                    // Must run before ChangeLanguageData, because the custom page and news
                    // refreshes read the language back from SettingsManager and not from this
                    // property.
                    SaveLanguage(this.selectedLanguage);
                    // ChangeLanguageData is async void and is not awaited, so the analytics calls
                    // below run while the reload is still going on.
                    ChangeLanguageData();

                    var firebaseService = DependencyService.Get<IFirebaseAnalyticsService>();
                    // The culture is read back from the language manager, not built from Code, so
                    // the analytics property records the culture that was actually applied.
                    CultureInfo newCulture = Skeleton.Mobile.Framework.Device.Device.Instance.LanguageManager.GetApplicationLanguage();
                    firebaseService?.SetUserProperty("LanguageCode", newCulture.Name);
                    firebaseService?.LogEvent("Settings_LanguageChanged");
                }
            }
        }

        /// <summary>
        /// Alert time before session start
        /// </summary>
        public IDItem<int> SelectedTime
        {
            get { return this.selectedTime; }
            set
            {
                // Items are compared by reference, and all of them come from Times.
                if (this.selectedTime != value)
                {
                    this.selectedTime = value;
                    // Saves and refreshes only when the ID differs from the stored one. Example:
                    // the stored ID is 45, which is not in Times. The constructor leaves
                    // selectedTime null, LoadDataInternal assigns Times[0] (ID -1), and -1 != 45,
                    // so -1 is saved and notifications and screenings are refreshed. If the stored
                    // ID is 15, the constructor already holds that item and the assignment in
                    // LoadDataInternal is a no-op.
                    if (this.selectedTime != null && this.selectedTime.ID != LoadNotificationTimeId())
                    {
                        SaveNotificationTimeId(this.selectedTime.ID);
                        NotificationFactory.RefreshNotifications();
                        AccountPermissionsAssistant.RefreshAccountScreenings();
                    }

                    // Logged on every change of selection, even when nothing was saved.
                    var firebaseService = DependencyService.Get<IFirebaseAnalyticsService>();
                    firebaseService?.LogEvent("Settings_EventAlertTimeChanged");

                    OnPropertyChanged(nameof(SelectedTime));
                }
            }
        }

        /// <summary>
        /// Allow push notification news
        /// </summary>
        public IDItem<bool> SelectedPushNotificationNews
        {
            get { return this.selectedPushNotificationNews; }
            set
            {
                if (this.selectedPushNotificationNews != value)
                {
                    // Saving starts at once. SavePushNotificationNews is async void, so
                    // registering or unregistering goes on after the setter has returned.
                    this.selectedPushNotificationNews = value;

                    SavePushNotificationNews(value.ID);

                    OnPropertyChanged(nameof(SelectedPushNotificationNews));
                }
            }
        }

        /// <summary>
        /// Visibility languages list
        /// </summary>
        public bool IsLanguagesVisible
        {
            get => this.isLanguagesVisible;
            set
            {
                // No equality check here, so every assignment raises PropertyChanged.
                this.isLanguagesVisible = value;
                this.OnPropertyChanged(nameof(IsLanguagesVisible));
            }
        }

        /// <summary>
        /// Visibility push notification news list
        /// </summary>
        public bool IsPushNotificationNewsVisible
        {
            get => this.isPushNotificationNewsVisible;
            set
            {
                this.isPushNotificationNewsVisible = value;
                this.OnPropertyChanged(nameof(IsPushNotificationNewsVisible));
            }
        }

        /// <summary>
        /// Define the id for alert window
        /// </summary>
        public int AttachedPageId
        {
            get;
            set;
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Confirm the availability to continue the loading, based in some condition
        /// </summary>
        /// <returns>True: Can continue; False: Can't continue</returns>
        protected override async System.Threading.Tasks.Task<bool> LoadDataInternal()
        {
            // The base load runs first. Its result is not checked, and this method always reports
            // that loading can continue.
            await base.LoadDataInternal();
            int timeId = LoadNotificationTimeId();
            IDItem<int> time = this.Times.SingleOrDefault(x => x.ID == timeId);
            // Assigned through the setter, so the fallback to Times[0] is saved when the stored ID
            // is unknown (see the setter).
            this.SelectedTime = time != null ? time : this.Times[0];

            AllowedListManager manager = new AllowedListManager();
            using (new ManagerAssistant(this, manager, string.Empty, false, false))
            {
                List<MenuItemData> allowedTypes;
                // Logged-in users are checked against private menu types and anonymous users
                // against public ones.
                if (UserManager.Instance.IsLoggedIn)
                    allowedTypes = await manager.PrivateTypes();
                else
                    allowedTypes = await manager.PublicTypes();

                // There is no point in a language picker with only one language.
                this.IsLanguagesVisible = this.Languages.Count > 1;
                // Both conditions must hold: notifications are enabled in the backend
                // configuration, and the user's allowed menu types include PushNotification.
                this.IsPushNotificationNewsVisible = BackendConfigurationFactory.IsNotificationsEnabled &&
                    allowedTypes.Any(item => item.ItemType == MenuItemType.PushNotification);
            }

            return true;
        }

        #endregion

        #region Aux Methods

        /// <summary>
        /// Save alert time before session start
        /// </summary>
        /// <param name="id">Alert time to save</param>
        private void SaveNotificationTimeId(int id)
        {
            SettingsManager settingsManager = SettingsManager.Instance;
            using (new ManagerAssistant(this, settingsManager, string.Empty, false, false))
            {
                // Uses the same singleton as settingsManager, which is the instance the assistant
                // wraps.
                SettingsManager.Instance.SaveNotificationTimeId(id);
            }
        }

        /// <summary>
        /// Allow or disabled push notification news
        /// </summary>
        /// <param name="value">Allow or disabled push notification news</param>
        private async void SavePushNotificationNews(bool value)
        {
            SettingsManager settingsManager = SettingsManager.Instance;
            using (new ManagerAssistant(this, settingsManager, string.Empty, false, false))
            {
                SettingsManager.Instance.SavePushNotificationsNews(value);

                // Turning news on registers through the platform INotifications service. Turning
                // it off awaits UserManager's device unregistration with this view model's
                // cancellation token.
                if (value == true)
                {
                    DependencyService.Get<INotifications>().RegisterToPushNotificationNews();
                }
                else
                {
                    await UserManager.Instance.UnregisterDevice(CancelToken);
                }
            }
        }

        /// <summary>
        /// Load alert time before session start
        /// </summary>
        private int LoadNotificationTimeId()
        {
            // Called from the constructor, from the SelectedTime setter and from LoadDataInternal.
            // Each call wraps the read in an assistant with the "Settings_Loading" text.
            SettingsManager settingsManager = SettingsManager.Instance;
            int result;
            using (new ManagerAssistant(this, settingsManager, "Settings_Loading".LocalizeResx(), true, false))
            {
                result = settingsManager.LoadNotificationTimeId();
            }
            return result;
        }

        /// <summary>
        /// Save selected language
        /// </summary>
        /// <param name="language">Selected language</param>
        private void SaveLanguage(Language language)
        {
            SettingsManager settingsManager = SettingsManager.Instance;
            using (new ManagerAssistant(this, settingsManager, "Settings_Loading".LocalizeResx(), false, false))
            {
                settingsManager.SaveLanguage(language);
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Outcome of one reload step. ChangeLanguageData ranks these values to choose a dialog.
        /// Undefined stands for private data when no user is signed in, and it matches no dialog
        /// case.
        /// </summary>
        private enum ChangeLanguageResult
        {
            Undefined = 0,
            /// <summary>
            /// Was successfully refreshed from web service
            /// </summary>
            Online = 1,
            /// <summary>
            /// Failed to refresh from web service, was requested
            /// </summary>
            OfflineRequested = 2,
            /// <summary>
            /// Failed to refresh from web service, was used last saved data
            /// </summary>
            OfflineLastSaved = 3
        };


        /// <summary>
        /// Update current language operation
        /// </summary>
        private async void ChangeLanguageData()
        {
            // The busy state covers every refresh step and is cleared before the root page is
            // rebuilt.
            this.SetBackgroundWorking(true, "FilmList_Updating".LocalizeResx());

            // The device is registered again only when push news is enabled.
            if (SettingsManager.Instance.LoadPushNotificationNews() == true)
            {
                await UserManager.Instance.RegisterDevice(this.CancelToken);
            }

            // Each Clear...CheckedAndLoaded call comes directly before its own refresh. The order
            // is public data, custom pages, private data (only with a current user), news, then
            // news custom pages.
            SettingsManager.Instance.ClearPublicDataCheckedAndLoaded();

            ChangeLanguageResult publicDataResult = await this.UpdateAndRefreshPublicData();
            SettingsManager.Instance.ClearCustomPagesCheckedAndLoaded();
            ChangeLanguageResult customPagesResult = await this.UpdateAndRefreshCustomPages();
            SettingsManager.Instance.ClearPrivateDataCheckedAndLoaded();
            ChangeLanguageResult privateDataResult = ChangeLanguageResult.Undefined;
            if (UserManager.Instance.CurrentUser != null)
            {
                privateDataResult = await this.UpdateAndRefreshPrivateData();
            }
            SettingsManager.Instance.ClearNewsCheckedAndLoaded();
            ChangeLanguageResult newsResult = await UpdateAndRefreshNews();
            SettingsManager.Instance.ClearNewsCustomPagesCheckedAndLoaded();
            ChangeLanguageResult newsCustomPagesResult = await UpdateAndRefreshNewsCustomPages();

            this.SetBackgroundWorking(false);

            // Replaces MainPage with a new root page built from the language-changed bundle, so
            // every page is re-created after the change.
            await this.RepeatNavigationToHere();

            // At most one dialog is shown, checked in this order: public or private data fell back
            // to saved data; then public or private data was offline; then custom pages, news or
            // news custom pages fell back to saved data. Example: public Online, private
            // OfflineRequested and custom pages OfflineLastSaved show only the second dialog.
            // OfflineRequested from news or custom pages never shows a dialog.
            if (publicDataResult == ChangeLanguageResult.OfflineLastSaved || privateDataResult == ChangeLanguageResult.OfflineLastSaved)
            {
                Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog("Settings_LanguageDialogTitle".LocalizeResx(), "Settings_LanguageDialogOfflineLastSaved".LocalizeResx());
            }
            else if (publicDataResult == ChangeLanguageResult.OfflineRequested || privateDataResult == ChangeLanguageResult.OfflineRequested)
            {
                Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog("Settings_LanguageDialogTitle".LocalizeResx(), "Settings_LanguageDialogOffline".LocalizeResx());
            }
            else if (customPagesResult == ChangeLanguageResult.OfflineLastSaved || newsResult == ChangeLanguageResult.OfflineLastSaved || newsCustomPagesResult == ChangeLanguageResult.OfflineLastSaved)
            {
                Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog("Settings_LanguageDialogTitle".LocalizeResx(), "Settings_LanguageDialogCustomPages".LocalizeResx());
            }
        }

        /// <summary>
        /// Change user language data
        /// </summary>
        private async System.Threading.Tasks.Task<ChangeLanguageResult> UpdateAndRefreshPrivateData()
        {
            ChangeLanguageResult result;

            // The DataUpdated flag from the permanent login is taken as the online signal for this
            // step.
            bool isOnline = (await LoginAssistant.PermanentLoginForResult(false, this, true)).DataUpdated;

            if (isOnline)
            {
                // Only after a successful login are notifications and account screenings refreshed
                // in the new language.
                await NotificationFactory.RefreshNotifications();
                await AccountPermissionsAssistant.RefreshAccountScreenings();

                result = ChangeLanguageResult.Online;
            }
            else
            {
                // The account data is retried here. An Online source maps to OfflineRequested, and
                // any other source maps to OfflineLastSaved.
                AcountDataSource source = await UserManager.Instance.TryChangeLanguageData();
                if (source == AcountDataSource.Online)
                {
                    result = ChangeLanguageResult.OfflineRequested;
                }
                else
                {
                    result = ChangeLanguageResult.OfflineLastSaved;
                }
            }

            return result;
        }

        /// <summary>
        /// Update and refresh public data
        /// </summary>
        private async System.Threading.Tasks.Task<ChangeLanguageResult> UpdateAndRefreshPublicData()
        {
            WSResult updateResult = null;
            DataUpdateManager dataUpdateManager = DataUpdateManager.Instance;
            using (new ManagerAssistant(this, dataUpdateManager, string.Empty, false, false, false, true))
            {
                updateResult = await dataUpdateManager.CheckForUpdatePublicData();
            }
            ChangeLanguageResult result = ChangeLanguageResult.Online;
            // Public data is updated only when the check reports a change and also a date. Any
            // other outcome, including a successful check with no change, yields OfflineRequested.
            // This method never returns OfflineLastSaved.
            if (updateResult != null && updateResult.IsChange == true && updateResult.Date != null)
            {
                using (new ManagerAssistant(this, dataUpdateManager, string.Empty, false, false, false, true))
                {
                    // The cast cannot fail, because Date was checked for null above.
                    await dataUpdateManager.UpdatePublicData(updateResult.Url, (DateTime)updateResult.Date);
                }
            }
            else
            {
                result = ChangeLanguageResult.OfflineRequested;
            }

            // The scheduled data refresh is forced in both branches.
            await DataManager.ForceScheduleDataRefresh();

            return result;
        }

        /// <summary>
        /// Check/update/refresh custom pages
        /// </summary>
        private async System.Threading.Tasks.Task<ChangeLanguageResult> UpdateAndRefreshCustomPages()
        {
            CustomPagesManager customPagesManager = CustomPagesManager.Instance;
            Language lang = SettingsManager.Instance.LoadLanguage();
            List<CustomPageResult> customPages = null;
            using (new ManagerAssistant(this, customPagesManager, string.Empty, false, false, false, true))
            {
                customPages = await customPagesManager.CheckForUpdateCustomPages(lang);
            }
            ChangeLanguageResult result = ChangeLanguageResult.Online;
            // Three cases: a non-empty list is applied and gives OfflineLastSaved if the update
            // returns false; an empty list means nothing to update and stays Online; a null list
            // means the check failed and gives OfflineLastSaved.
            if (customPages != null && customPages.Count > 0)
            {
                using (new ManagerAssistant(this, customPagesManager, string.Empty, false, false, false, true))
                {
                    if (await customPagesManager.UpdateCustomPages(lang, customPages) == false)
                    {
                        result = ChangeLanguageResult.OfflineLastSaved;
                    }
                }
            }
            else if (customPages == null)
            {
                 result = ChangeLanguageResult.OfflineLastSaved;
            }

            return result;
        }

        /// <summary>
        /// Update and refresh news
        /// </summary>
        private async System.Threading.Tasks.Task<ChangeLanguageResult> UpdateAndRefreshNews()
        {
            NewsManager newsManager = NewsManager.Instance;
            Language lang = SettingsManager.Instance.LoadLanguage();
            List<NewsResult> news = null;
            using (new ManagerAssistant(this, newsManager, string.Empty, false, false, false, true))
            {
                news = await newsManager.CheckForUpdateNews(lang);
            }
            ChangeLanguageResult result = ChangeLanguageResult.Online;
            if (news != null && news.Count > 0)
            {
                // Takes the newest DateUpdate as the point the news is updated to. Entries without
                // one are skipped. Example: dates t1 < t2 and one null entry give t2. If no entry
                // has a date, DateTime.MinValue is passed.
                DateTime updatedTo = DateTime.MinValue;
                foreach (NewsResult newsResult in news)
                {
                    if (newsResult.DateUpdate.HasValue)
                    {
                        if (newsResult.DateUpdate.Value > updatedTo)
                        {
                            updatedTo = newsResult.DateUpdate.Value;
                        }
                    }
                }

                using (new ManagerAssistant(this, newsManager, string.Empty, false, false, false, true))
                {
                    await newsManager.UpdateNews(lang, updatedTo);
                }
            }
            else
            {
                // Unlike custom pages, an empty list is treated the same as a failed check.
                result = ChangeLanguageResult.OfflineRequested;
            }

            return result;
        }

        /// <summary>
        /// Check/update/refresh news custom pages
        /// </summary>
        private async System.Threading.Tasks.Task<ChangeLanguageResult> UpdateAndRefreshNewsCustomPages()
        {
            NewsManager newsManager = NewsManager.Instance;
            Language lang = SettingsManager.Instance.LoadLanguage();
            List<NewsResult> news = null;
            using (new ManagerAssistant(this, newsManager, string.Empty, false, false, false, true))
            {
                news = await newsManager.CheckForUpdateNewsCustomPages(lang);
            }
            ChangeLanguageResult result = ChangeLanguageResult.Online;
            if (news != null && news.Count > 0)
            {
                using (new ManagerAssistant(this, newsManager, string.Empty, false, false, false, true))
                {
                    // The list from the check itself is passed on, not a date.
                    await newsManager.UpdateNewsCustomPages(lang, news);
                }
            }
            else
            {
                result = ChangeLanguageResult.OfflineRequested;
            }

            return result;
        }

        /// <summary>
        /// Replace all content, quick normal open
        /// </summary>
        private async System.Threading.Tasks.Task RepeatNavigationToHere()
        {
            // The bundle tells the new root page that it opens after a language change.
            RootPage currentPage = await RootPage.GetRootPage(NavigationBundleFactory.BundleLanguageChanged());
            Application.Current.MainPage = currentPage;
        }

        #endregion
    }
}
