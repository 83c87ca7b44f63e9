/*
 * RootPage is a master-detail shell that shows a menu page on the master side and the current
 * content, wrapped in a navigation page, as Detail. GetRootPage builds it: the constructor starts
 * filling the menu, then InitRootPage waits for the menu, reads the home page ids from
 * configuration, and navigates by a navigation bundle or to the home menu item. Successful
 * navigation ends in the private GoToPage(Page), which replaces Detail with a new navigation page,
 * stores it in the static RootNavigationPage and closes the menu. The back button uses the same
 * home ids and the isBackPressed flag, so leaving from the home page takes two presses within two
 * seconds.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItemViewModel = Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.MenuItemViewModel;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        /// <summary>
        /// These values are matched against NavigationBundle.Type in ProcessNavigationBundle.
        /// </summary>
        public const int NewsNavigation = 0;
        public const int MyScheduleNavigation = 1;
        public const int SettingsNavigation = 2;

        /// <summary>
        /// Set by the first back press on the home page and cleared two seconds later by
        /// DisableBackToExitAfter2Seconds.
        /// </summary>
        private bool isBackPressed;
        /// <summary>
        /// Started in the constructor without being awaited; InitRootPage waits for it or rethrows
        /// its failure.
        /// </summary>
        private Task menuInitTask;

        /// <summary>
        /// Static and shared across instances; it is replaced by a new page on every successful
        /// navigation.
        /// </summary>
        public static NavigationPage RootNavigationPage { get; protected set; }

        /// <summary>
        /// The constructor is private and initialization is asynchronous, so this factory is how a
        /// ready RootPage is obtained.
        /// </summary>
        public static async Task<RootPage> GetRootPage(NavigationBundle navigationBundle = null)
        {
            RootPage rootPage = new RootPage();
            await rootPage.InitRootPage(navigationBundle);
            return rootPage;
        }

        protected int? HomePageId { get; set; }

        protected int? LoggedInHomePageId { get; set; }

        private RootPage()
        {
            // FlowDirection is set before InitializeComponent builds the child pages.
            FlowDirection = LayoutDirectionTool.RefreshLayoutDirection();
            InitializeComponent();
            // MenuPage's BindingContext must be a MenuViewModel; otherwise the 'as' cast yields
            // null and this line throws.
            menuInitTask = (MenuPage.BindingContext as MenuViewModel).FillMenu();
            IsPresentedChanged += OnIsPresentedChanged;
        }

        private void OnIsPresentedChanged(object sender, EventArgs e)
        {
            // Runs on every opening and closing of the menu, but only acts on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                MenuPage.ViewModel.RepairItemBackgroundColorOniOS();
            }
        }

        private async Task InitRootPage(NavigationBundle navigationBundle)
        {
            // If the fill is still running, awaiting it also rethrows its failure. If it already
            // failed, the AggregateException is thrown directly. If it completed successfully,
            // execution continues.
            if (menuInitTask != null)
            {
                if (!menuInitTask.IsCompleted)
                {
                    await menuInitTask;
                }
                else if (menuInitTask.IsFaulted && menuInitTask.Exception != null)
                {
                    throw menuInitTask.Exception;
                }
            }

            Configuration configuration = await DataManager.GetConfiguration();
            HomePageId = configuration.HomepageId;
            configuration = await DataManager.GetConfiguration();
            LoggedInHomePageId = configuration.LoggedHomepageId;

            if (navigationBundle != null)
            {
                ProcessNavigationBundle(navigationBundle);
            }
            else
            {
                // The logged-in id is used only when the user is logged in and that id exists. For
                // example, with LoggedHomepageId 5 and HomepageId 1, a logged-in user gets 5 and a
                // guest gets 1. HomePageId.Value throws if that id is null.
                int homeId = !UserManager.Instance.IsLoggedIn || !LoggedInHomePageId.HasValue
                    ? HomePageId.Value
                    : LoggedInHomePageId.Value;

                MenuItemViewModel homeItem = (MenuPage.BindingContext as MenuViewModel).MenuItems.FirstOrDefault(a => a.ItemId == homeId);
                if (homeItem != null)
                {
                    GoToPage(homeItem);
                }
                else
                {
                    await ErrorLog.Instance.AddRecord(ErrorTypes.Error,
                        string.Format("homeId:{0}, LoggedInHomePageId:{1}, HomePageId:{2}", homeId, LoggedInHomePageId, HomePageId),
                        "Home menu Item was not found!",
                        "Navigation Failed. Will chose first page and navigate there!");
                    // With an empty menu, FirstOrDefault returns null and GoToPage only logs a
                    // warning, leaving Detail unset.
                    GoToPage((MenuPage.BindingContext as MenuViewModel).MenuItems.FirstOrDefault());
                }
            }
        }

        private void ProcessNavigationBundle(NavigationBundle navigationBundle)
        {
            // navigationBundle.Type is compared against the navigation constants above. Any other value
            // navigates nowhere, so Detail stays as it was.
            switch (navigationBundle.Type)
            {
                case MyScheduleNavigation:
                    GoToPage(new MyScheduleListRootPage(navigationBundle.Bundle), MenuItemType.MySchedule);
                    return;
                case NewsNavigation:
                    GoToPage(new NewsListPage(navigationBundle.Bundle), MenuItemType.News);
                    return;
                case SettingsNavigation:
                    GoToPage(new SettingsPage(), MenuItemType.Settings);
                    return;
                default:
                    return;
            }
        }

        public void GoToPage(int menuItemId)
        {
            // An unknown id yields null, which GoToPage(MenuItemViewModel) logs as a warning
            // without navigating.
            MenuItemViewModel menuItem = MenuPage.ViewModel.MenuItems.FirstOrDefault(a => a.ItemId == menuItemId);
            GoToPage(menuItem);
        }

        public void GoToPage(MenuItemViewModel item)
        {
            if (item != null)
            {
                Page page = item.Page();
                GoToPage(page);
                // The selection is marked after Detail has been replaced.
                MenuPage.ViewModel.MarkItemAsSelected(item.ItemId);
                return;
            }

            ErrorLog.Instance.StartAddRecord(ErrorTypes.Warning, "RootPage.xaml.cs - GoToPage - item je null", false);
        }

        private void GoToPage(Page page)
        {
            try
            {
                // Each call creates a fresh navigation page, discarding the previous Detail stack.
                // The PrimaryColor and PrimaryTextColor resources must exist. A failure is logged
                // and leaves the old Detail in place, but the menu still closes below.
                RootNavigationPage = new SkeletonNavigationPage(page)
                {
                    BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                    BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"]
                };
                Detail = RootNavigationPage;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.StartAddExceptionRecord(true, ex);
            }

            IsPresented = false;
        }

        public void GoToPage(Page page, MenuItemType? itemType)
        {
            // When a type is given but no menu item has it, the current selection is left
            // unchanged. A null type clears the selection.
            if (itemType.HasValue)
            {
                MenuItemViewModel menuItem = MenuPage.ViewModel.MenuItems.FirstOrDefault(item => item.ItemType == itemType);
                if (menuItem != null)
                {
                    MenuPage.ViewModel.MarkItemAsSelected(menuItem.ItemId);
                }
            }
            else
            {
                MenuPage.ViewModel.MarkItemAsSelected(null);
            }

            GoToPage(page);
        }

        public void GoToPage(MenuItemType page)
        {
            // No matching item means nothing happens and nothing is logged.
            MenuItemViewModel menuItem = MenuPage.ViewModel.MenuItems.FirstOrDefault(item => item.ItemType == page);
            if (menuItem != null)
            {
                GoToPage(menuItem);
            }
        }

        public async Task RedirectToHomePage()
        {
            // Reruns initialization without a bundle; menuInitTask has already completed, and
            // configuration is read again.
            await InitRootPage(null);
        }

        protected override bool OnBackButtonPressed()
        {
            // An open menu gets the default handling.
            if (IsPresented)
            {
                return base.OnBackButtonPressed();
            }

            if (Detail is NavigationPage)
            {
                if (CurrentPageIsHomePage())
                {
                    // The first press on the home page shows a toast and consumes the event. A
                    // second press within two seconds falls through to exit.
                    if (!isBackPressed)
                    {
                        isBackPressed = true;
                        ToastNotification.Notify(StringExtensions.LocalizeResx("ConfirmLeavingApplication"));
                        DisableBackToExitAfter2Seconds();
                        return true;
                    }

                    if (Device.RuntimePlatform != Device.UWP)
                    {
                        Application.Current.MainPage = new Page();
                    }

                    return base.OnBackButtonPressed();
                }

                // Deeper than one page: the default handling pops the stack.
                if ((Detail as NavigationPage).Navigation.NavigationStack.Count > 1)
                {
                    return base.OnBackButtonPressed();
                }
            }

            // Otherwise return to the home item and consume the press. Example: a logged-in user
            // with no LoggedInHomePageId but with a HomePageId is sent to HomePageId. If neither
            // id applies, the press is simply consumed.
            if ((UserManager.Instance.IsLoggedIn && LoggedInHomePageId.HasValue) || HomePageId.HasValue)
            {
                MenuItemViewModel homeItem = MenuPage.ViewModel.MenuItems.FirstOrDefault(a =>
                    a.ItemId == (UserManager.Instance.IsLoggedIn && LoggedInHomePageId.HasValue ? LoggedInHomePageId.Value : HomePageId.Value));
                if (homeItem != null)
                {
                    GoToPage(homeItem);
                }
                else
                {
                    ErrorLog.Instance.StartAddRecord(ErrorTypes.Error, "HomePage not found in MenuItems!", false);
                    return base.OnBackButtonPressed();
                }
            }

            return true;
        }

        protected bool CurrentPageIsHomePage()
        {
            bool isHomePage = false;

            if ((UserManager.Instance.IsLoggedIn && LoggedInHomePageId.HasValue) || HomePageId.HasValue)
            {
                int homeId = UserManager.Instance.IsLoggedIn && LoggedInHomePageId.HasValue
                    ? LoggedInHomePageId.Value
                    : HomePageId.Value;

                // This assumes Detail is a NavigationPage, which OnBackButtonPressed checks before
                // calling. Pages that are not IdPage never count as home.
                if ((Detail as NavigationPage).CurrentPage is IdPage idPage && idPage.PageId == homeId)
                {
                    isHomePage = true;
                }
            }

            return isHomePage;
        }

        /// <summary>
        /// This is async void, so it is fire-and-forget: the caller returns at once and the flag
        /// resets after 2000 ms.
        /// </summary>
        private async void DisableBackToExitAfter2Seconds()
        {
            await Task.Delay(2000);
            isBackPressed = false;
        }
    }
}
