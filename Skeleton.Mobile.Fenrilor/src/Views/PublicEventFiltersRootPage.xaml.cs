/*
 * Builds a tabbed filter screen for public events and turns a filter choice into a filtered event
 * list. GetPages depends on the view model created in CreateLoadingViewModel. It reads that
 * model's lists, wraps each list in a child page with its own view model, and keeps only the pages
 * whose list has items, falling back to an empty-state page. The child view models' change events
 * are handled here. The chosen name is matched against freshly fetched public events, and the
 * matching ids open a list page on the root navigation stack. The selection is then re-raised
 * through this page's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicEventFiltersRootPage : AbsLoadingTabPage, IdPage
    {
        #region · Delegates ·
        public delegate void CategoryChangedEventHandler(object sender, CategoryChangedEventArgs e);
        public delegate void TagChangedEventHandler(object sender, TagChangedEventArgs e);
        public delegate void TypeChangedEventHandler(object sender, TypeChangedEventArgs e);
        public delegate void VenueChangedEventHandler(object sender, VenueChangedEventArgs e);
        #endregion

        #region · Events ·
        /// <summary>
        /// Each of these events is raised only after the matching list page has been pushed, with
        /// new args carrying the same selection the child view model reported.
        /// </summary>
        public event CategoryChangedEventHandler CategoryChanged;
        public event TypeChangedEventHandler TypeChanged;
        public event TagChangedEventHandler TagChanged;
        public event VenueChangedEventHandler VenueChanged;
        #endregion

        #region · Properties ·
        public int? PageId { get; set; }
        #endregion

        #region · Member variables ·
        /// <summary>
        /// Set only by CreateLoadingViewModel. GetPages reads it without a null check, so it must
        /// be created before the pages are built.
        /// </summary>
        private PublicEventFiltersRootViewModel viewModel;
        #endregion

        #region · Constructors ·
        public PublicEventFiltersRootPage()
        {
            this.InitializeComponent();
        }
        #endregion

        #region · Overriden Methods ·
        public override void OnDataLoaded()
        {
            // Pages and ViewModels are put into the binading context
            // on the GetPages() method to have a cleaner code
        }

        protected override List<Page> GetPages()
        {
            List<Page> pages = new List<Page>();

            // "Categories"
            PublicEventFiltersCategoryViewModel categoryVM = new PublicEventFiltersCategoryViewModel(viewModel.Categories);
            // Subscribing here routes a selection in the child view model to this page's handler,
            // which navigates and then re-raises it.
            categoryVM.CategoryChanged += Category_CategoryChanged;
            PublicEventFiltersCategoryPage categoryPage = new PublicEventFiltersCategoryPage()
            {
                BindingContext = categoryVM
            };

            // "Types"
            StringItemFilterViewModel typeVM = new StringItemFilterViewModel(viewModel.Types, StringFilterType.Type);
            typeVM.TypeChanged += Type_TypeChanged;
            StringItemFilterPage typePage = new StringItemFilterPage()
            {
                BindingContext = typeVM
            };

            // "Tags"
            StringItemFilterViewModel tagVM = new StringItemFilterViewModel(viewModel.Tags, StringFilterType.Tag);
            tagVM.TagChanged += Tag_TagChanged;
            StringItemFilterPage tagPage = new StringItemFilterPage()
            {
                BindingContext = tagVM
            };

            // "Venues"
            StringItemFilterViewModel venueVM = new StringItemFilterViewModel(viewModel.Venues, StringFilterType.Venue);
            venueVM.VenueChanged += Venue_VenueChanged;
            StringItemFilterPage venuePage = new StringItemFilterPage()
            {
                BindingContext = venueVM
            };

            // Tab icons are assigned only on iOS; on other platforms the pages keep no icon.
            if (Device.RuntimePlatform == Device.iOS)
            {
                categoryPage.Icon = "ic_section.png";
                typePage.Icon = "ic_flag.png";
                tagPage.Icon = "ic_tag.png";
                venuePage.Icon = "ic_venue.png";
            }

            // A null list makes ?.Count null, and null > 0 is false, so the tab is skipped exactly
            // as for an empty list.
            if (viewModel.Categories?.Count > 0)
            {
                pages.Add(categoryPage);
            }

            if (viewModel.Types?.Count > 0)
            {
                pages.Add(typePage);
            }

            if (viewModel.Venues?.Count > 0)
            {
                pages.Add(venuePage);
            }

            // In case there is no items on the viewmodel
            if (pages.Count == 0)
            {
                // When every list is null or empty, this placeholder keeps the tabbed page from
                // having no children at all.
                pages.Add(new FiltersEmptyPage());
            }

            return pages;
        }
        #endregion

        #region · Events Treatment ·
        /// <summary>
        /// The public events that hold the chosen value, by the ids the filtered event list keeps.
        /// </summary>
        private static async Task<List<int>> GetPublicEventIds(Func<PublicEvent, bool> holdsValue)
        {
            // A new manager is created per call, so each selection triggers its own fetch of the
            // public events.
            var publicEvents = await new EventManager().GetPublicEvents();
            // A null result becomes an empty list rather than null. For example, events whose
            // Categories are [A, B] and [B], filtered by A, yield only the first event's SystemId.
            return publicEvents?.Where(holdsValue).Select(x => x.SystemId).ToList() ?? new List<int>();
        }

        async void Category_CategoryChanged(object sender, CategoryChangedEventArgs e)
        {
            string categoryName = e.SelectedCategory.DisplayName;
            // Comparing with == true turns a null Categories list into a non-match, since
            // null?.Contains yields null and null == true is false.
            PublicEventListPage publicEventListPage = new PublicEventListPage(categoryName, await GetPublicEventIds(x => x.Categories?.Contains(categoryName) == true), "PublicEventFilters");
            // The push is animated everywhere except iOS, and the outer CategoryChanged event
            // fires only after the awaited push completes.
            await RootPage.RootNavigationPage.PushAsync(publicEventListPage, Device.RuntimePlatform != Device.iOS);

            CategoryChanged?.Invoke(this, new CategoryChangedEventArgs(e.SelectedCategory));
        }

        async void Type_TypeChanged(object sender, TypeChangedEventArgs e)
        {
            string typeName = e.SelectedType.DisplayName;
            PublicEventListPage publicEventListPage = new PublicEventListPage(typeName, await GetPublicEventIds(x => x.Types?.Contains(typeName) == true), "PublicEventFilters");
            await RootPage.RootNavigationPage.PushAsync(publicEventListPage, Device.RuntimePlatform != Device.iOS);

            TypeChanged?.Invoke(this, new TypeChangedEventArgs(e.SelectedType));
        }

        async void Tag_TagChanged(object sender, TagChangedEventArgs e)
        {
        }

        async void Venue_VenueChanged(object sender, VenueChangedEventArgs e)
        {
            string venueName = e.SelectedVenue.DisplayName;
            // Venue is matched by exact, case-sensitive string equality on a single value, unlike
            // the list membership used for categories and types.
            PublicEventListPage publicEventListPage = new PublicEventListPage(venueName, await GetPublicEventIds(x => x.Venue == venueName), "PublicEventFilters");
            await RootPage.RootNavigationPage.PushAsync(publicEventListPage, Device.RuntimePlatform != Device.iOS);

            VenueChanged?.Invoke(this, new VenueChangedEventArgs(e.SelectedVenue));
        }
        #endregion

        #region · ILoadingPage Implementation ·
        protected override CancellationViewModel CreateLoadingViewModel()
        {
            // The field and the returned loading view model are the same instance, so loading
            // state and the filter lists live on one object.
            viewModel = new PublicEventFiltersRootViewModel();
            return viewModel;
        }
        #endregion
    }
}
