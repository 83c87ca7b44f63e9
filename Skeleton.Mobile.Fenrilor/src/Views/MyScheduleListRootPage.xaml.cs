/*
 * Shows a two-tab page of upcoming and past schedule items, each tab bound to a child of one root
 * view model. CreateLoadingViewModel builds that root view model, aiming it at one item's detail
 * when the navigation bundle has type EventDetailNavigation and integer detailId and detailType
 * entries, which GetBundleData produces. GetPages reads the view model, so CreateLoadingViewModel
 * must run first. Every appearance after the first reloads data.
 */
using System;
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyScheduleListRootPage : AbsLoadingTabPage, IdPage
    {
        public MyScheduleListRootPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                this.BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor so setup runs before the bundle is stored for
        /// CreateLoadingViewModel.
        /// </summary>
        public MyScheduleListRootPage(NavigationBundle bundle) : this()
        {
            this.bundle = bundle;
        }

        /// <summary>
        /// Bundle.Type value that asks the page to open an item's detail.
        /// </summary>
        public const int EventDetailNavigation = 0;

        public int? PageId { get; set; }

        private MyScheduleListRootViewModel viewModel;
        private NavigationBundle bundle;

        public override void OnDataLoaded()
        {
        }

        protected override List<Page> GetPages()
        {
            List<Page> ret = new List<Page>();

            // Add order sets tab order, upcoming then past.
            var upcomingPage = new MyScheduleListPage()
            {
                BindingContext = viewModel.UpcomingListViewModel,
                Title = "MyScheduleList_UpcomingTitle".LocalizeResx()
            };
            var pastPage = new MyScheduleListPage()
            {
                BindingContext = viewModel.PastListViewModel,
                Title = "MyScheduleList_PastTitle".LocalizeResx()
            };

            if (Device.RuntimePlatform == Device.iOS)
            {
                upcomingPage.IconImageSource = "ic_upcoming.png";
                pastPage.IconImageSource = "ic_past.png";
            }

            ret.Add(upcomingPage);
            ret.Add(pastPage);

            return ret;
        }

        protected override CancellationViewModel CreateLoadingViewModel()
        {
            // Every check must pass, e.g. Type 0 with Data {"detailId": 5, "detailType": 1}
            // targets item 5 of ScheduleItemType 1; a long or string value fails its is-int test.
            if(bundle != null && bundle.Type == EventDetailNavigation && bundle.Data != null && bundle.Data.ContainsKey("detailId") && bundle.Data.ContainsKey("detailType") && bundle.Data["detailId"] is int && bundle.Data["detailType"] is int)
                    viewModel = new MyScheduleListRootViewModel((ScheduleItemType)(int)bundle.Data["detailType"], (int)bundle.Data["detailId"]);

            // Covers an absent or malformed bundle; a view model set by an earlier call is kept.
            if (viewModel == null)
                viewModel = new MyScheduleListRootViewModel();
            return viewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // If page already appeared once before
            //   -> reload data
            if (!isFirstAppearing)
            {
                await viewModel.ReloadData();
            }

            // Cleared after the first appearance so only later ones reload.
            isFirstAppearing = false;
        }

        private bool isFirstAppearing = true;

        private void TableToolbarItem_Clicked(object sender, EventArgs e)
        {
            var analytics = DependencyService.Get<IFirebaseAnalyticsService>();
            // With no analytics service, logging is skipped but navigation still happens.
            analytics?.LogEvent("MySchedule_TableViewClicked");

            FenrilorPage.SafeGoToPage(new MyScheduleTablePage());
        }

        /// <summary>
        /// Keys match those CreateLoadingViewModel checks; values are boxed ints, so its is-int
        /// tests pass.
        /// </summary>
        public static Dictionary<string, object> GetBundleData(int detailId, int detailType)
        {
            return new Dictionary<string, object>
            {
                { "detailId", detailId },
                { "detailType", detailType }
            };
        }
    }
}
