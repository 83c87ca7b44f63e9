/*
 * Builds a tabbed page of events, split into an upcoming tab and a past tab, in either a public or
 * a private variant chosen by a constructor flag. That flag sets the page title, picks the view
 * model in CreateLoadingViewModel and picks the tab titles in GetPages. CreateLoadingViewModel
 * must run before GetPages, because GetPages binds each tab to a child of the stored view model.
 */
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventListRootPage : AbsLoadingTabPage, IdPage
    {
        public int? PageId { get; set; }

        #region ViewModels
        private AbsEventListRootViewModel viewModel;
        #endregion

        private bool dataLoaded = false;
        private bool isPublicEvents;

        public EventListRootPage(bool isPublicEvents)
        {
            InitializeComponent();

            // Stored so that the later overrides use the same public or private choice as the
            // title set below.
            this.isPublicEvents = isPublicEvents;

            Title = isPublicEvents ? "PublicEventList_Title".LocalizeResx() : "EventList_Title".LocalizeResx();
        }
        
        public override void OnDataLoaded()
        {
            dataLoaded = true;
        }

        protected override CancellationViewModel CreateLoadingViewModel()
        {
            // The chosen view model is kept in the field for GetPages and is also returned to the
            // base class as its loading view model.
            if (isPublicEvents)
            {
                viewModel = new PublicEventListRootViewModel();
            }
            else
            {
                viewModel = new PrivateEventListRootViewModel();
            }

            return viewModel;
        }

        protected override List<Page> GetPages()
        {
            List<Page> pages = new List<Page>();

            // This throws a NullReferenceException if CreateLoadingViewModel has not yet set
            // viewModel.
            var upcomingPage = new EventListPage
            {
                BindingContext = viewModel.UpcomingListViewModel,
                Title = isPublicEvents ? "PublicEventList_UpcomingTitle".LocalizeResx() : "EventList_UpcomingTitle".LocalizeResx()
            };

            var pastPage = new EventListPage
            {
                BindingContext = viewModel.PastListViewModel,
                Title = isPublicEvents ? "PublicEventList_PastTitle".LocalizeResx() : "EventList_PastTitle".LocalizeResx()
            };

            // Tab icons are set only on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                upcomingPage.Icon = "ic_upcoming.png";
                pastPage.Icon = "ic_past.png";
            }

            // The order of insertion sets the tab order, with upcoming first and past second.
            pages.Add(upcomingPage);
            pages.Add(pastPage);

            return pages;
        }
    }
}
