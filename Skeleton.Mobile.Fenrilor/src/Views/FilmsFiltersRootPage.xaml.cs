/*
 * Builds a tabbed filter page whose tabs come from the lists held by a FilmsFiltersRootViewModel,
 * and passes each tab's selection changes outward. CreateLoadingViewModel creates and stores that
 * view model, and GetPages reads it, so CreateLoadingViewModel has to run first. Each tab gets its
 * own child view model wrapping one list. The page subscribes to that child's change event and
 * raises its own matching event, so listeners only need this page.
 */
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilmsFiltersRootPage : AbsLoadingTabPage, IdPage
    {
        public int? PageId { get; set; }

        /// <summary>
        /// Assigned only in CreateLoadingViewModel; GetPages uses it without a null check, so
        /// calling GetPages before it is set throws.
        /// </summary>
        private FilmsFiltersRootViewModel viewModel;

        #region Handlers

        /// <summary>
        /// Each delegate and event pair below is raised from the matching child view model's
        /// handler further down, with this page as the sender.
        /// </summary>
        public delegate void SectionChangedEventHandler(object sender, SectionChangedEventArgs e);
        public event SectionChangedEventHandler SectionChanged;

        public delegate void GenreChangedEventHandler(object sender, GenreChangedEventArgs e);
        public event GenreChangedEventHandler GenreChanged;

        public delegate void CountryChangedEventHandler(object sender, CountryChangedEventArgs e);
        public event CountryChangedEventHandler CountryChanged;

        public delegate void VenueChangedEventHandler(object sender, VenueChangedEventArgs e);
        public event VenueChangedEventHandler VenueChanged;

        #endregion

        public FilmsFiltersRootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Left empty, so the end of loading adds no behaviour of its own here.
        /// </summary>
        public override void OnDataLoaded()
        {
        }

        protected override List<Page> GetPages()
        {
            var pages = new List<Page>();

            var sectionSelectorViewModel = new FilmsFiltersSectionViewModel(viewModel.Sections);
            sectionSelectorViewModel.SectionChanged += Section_SectionChanged;
            var sectionsPage = new FilmsFiltersSectionPage
            {
                BindingContext = sectionSelectorViewModel
            };

            // Genres, countries and venues share one page and view model type; the
            // StringFilterType argument picks which list it holds, and only the matching change
            // event is subscribed.
            var genresViewModel = new StringItemFilterViewModel(viewModel.Genres, Backend.Models.StringFilterType.Genre);
            genresViewModel.GenreChanged += Genre_GenreChanged;
            var genrePage = new StringItemFilterPage
            {
                BindingContext = genresViewModel
            };

            var countriesViewModel = new StringItemFilterViewModel(viewModel.Countries, Backend.Models.StringFilterType.Country);
            countriesViewModel.CountryChanged += Country_CountryChanged;
            var countryPage = new StringItemFilterPage
            {
                BindingContext = countriesViewModel
            };

            var venueViewModel = new StringItemFilterViewModel(viewModel.Venues, Backend.Models.StringFilterType.Venue);
            venueViewModel.VenueChanged += Venue_VenueChanged;
            var venuePage = new StringItemFilterPage
            {
                BindingContext = venueViewModel
            };

            // Tab icons are set only on iOS; other platforms get the pages without icons.
            if (Device.RuntimePlatform == Device.iOS)
            {
                sectionsPage.Icon = "ic_section.png";
                genrePage.Icon = "ic_genre.png";
                countryPage.Icon = "ic_country.png";
                venuePage.Icon = "ic_venue.png";
            }

            // For a null list the lifted comparison is false, so it is skipped like an empty one.
            // For example, with Sections null and Genres holding 3 items, the genre page is the
            // first tab. Tabs keep the fixed order sections, genres, countries, venues.
            if (viewModel.Sections?.Count > 0)
            {
                pages.Add(sectionsPage);
            }

            if (viewModel.Genres?.Count > 0)
            {
                pages.Add(genrePage);
            }

            if (viewModel.Countries?.Count > 0)
            {
                pages.Add(countryPage);
            }

            if (viewModel.Venues?.Count > 0)
            {
                pages.Add(venuePage);
            }

            // Ensures the tab page always has at least one page, even when every list is null or
            // empty.
            if (pages.Count == 0)
            {
                pages.Add(new FiltersEmptyPage());
            }

            return pages;
        }

        #region HandlerImplementation

        private void Section_SectionChanged(object sender, SectionChangedEventArgs e)
        {
            // A new args object carries only the selected value, and the sender changes from the
            // child view model to this page.
            SectionChanged?.Invoke(this, new SectionChangedEventArgs(e.SelectedSection));
        }

        private void Country_CountryChanged(object sender, CountryChangedEventArgs e)
        {
            CountryChanged?.Invoke(this, new CountryChangedEventArgs(e.SelectedCountry));
        }

        private void Genre_GenreChanged(object sender, GenreChangedEventArgs e)
        {
            GenreChanged?.Invoke(this, new GenreChangedEventArgs(e.SelectedGenre));
        }

        private void Venue_VenueChanged(object sender, VenueChangedEventArgs e)
        {
            VenueChanged?.Invoke(this, new VenueChangedEventArgs(e.SelectedVenue));
        }
        #endregion

        /// <summary>
        /// Stores the view model for GetPages and returns the same instance to the base class.
        /// </summary>
        protected override CancellationViewModel CreateLoadingViewModel()
        {
            viewModel = new FilmsFiltersRootViewModel();
            return viewModel;
        }
    }
}
