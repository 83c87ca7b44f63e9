/*
 * Builds a tab page with two event lists, upcoming then past, each a MyEventListPage bound to one
 * child of a single MyEventListRootViewModel. CreateLoadingViewModel creates and stores that view
 * model, and GetPages reads it. GetPages therefore needs CreateLoadingViewModel to have run first,
 * or the viewModel field is still null.
 */
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Tools;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyEventListRootPage : AbsLoadingTabPage, IdPage
    {
        #region Fields

        /// <summary>
        /// Assigned only in CreateLoadingViewModel, which also hands the same instance back as the
        /// loading view model.
        /// </summary>
        private MyEventListRootViewModel viewModel;
        private bool dataLoaded;

        #endregion

        #region Constructor
        public MyEventListRootPage()
        {
            InitializeComponent();

            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
            {
                // The resource lookups fail if either key is missing, and the casts fail if the
                // value is not a Color.
                this.BarBackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryColor"];
                this.BarTextColor = (Color)Xamarin.Forms.Application.Current.Resources["PrimaryTextColor"];
            }
        }
        #endregion

        #region Public methods
        public override void OnDataLoaded()
        {
            dataLoaded = true;
        }
        #endregion

        #region Protected methods
        protected override CancellationViewModel CreateLoadingViewModel()
        {
            viewModel = new MyEventListRootViewModel();
            return viewModel;
        }

        protected override List<Page> GetPages()
        {
            List<Page> pages = new List<Page>();

            // Each tab gets its own page instance, and its title comes from localized resources.
            MyEventListPage upcomingPage = new MyEventListPage { BindingContext = viewModel.UpcomingListViewModel, Title = StringExtensions.LocalizeResx("MyEventList_UpcomingTitle") };
            MyEventListPage pastPage = new MyEventListPage { BindingContext = viewModel.PastListViewModel, Title = StringExtensions.LocalizeResx("MyEventList_PastTitle") };

            // Tab icons are set only on iOS, so Android tabs show titles alone.
            if(Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                upcomingPage.Icon = "ic_upcoming.png";
                pastPage.Icon = "ic_past.png";
            }

            // Adding order sets tab order, with upcoming first.
            pages.Add(upcomingPage);
            pages.Add(pastPage);

            return pages;
        }
        #endregion

        #region Public properties
        public int? PageId { get; set; }
        #endregion
    }
}
