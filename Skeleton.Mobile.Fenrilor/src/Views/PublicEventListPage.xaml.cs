/*
 * Shows a searchable list of public events backed by a PublicEventListViewModel, which each
 * constructor creates and sets as the binding context. The parameterless constructor builds
 * toolbar buttons, while the preselect constructor instead logs a filter-selection analytics event
 * and adds no toolbar items. Data loads in OnPageLoaded, and the search bar handler is attached on
 * appearing and detached on disappearing.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PublicEventListPage : FenrilorPage
    {
        PublicEventListViewModel viewModel;

        public PublicEventListPage()
        {
            InitializeComponent();

            viewModel = new PublicEventListViewModel();

            this.BindingContext = viewModel;

            InitToolbarItems();
        }

        public PublicEventListPage(string preselectName, List<int> preselectIds, string filterOrigin)
        {
            InitializeComponent();

            viewModel = new PublicEventListViewModel(preselectName, preselectIds);
            this.BindingContext = viewModel;

            // The `is` pattern skips logging when no analytics service is registered and the
            // lookup returns null.
            if (DependencyService.Get<IFirebaseAnalyticsService>() is IFirebaseAnalyticsService analyticsService)
            {
                analyticsService.LogEvent("FilterSelected", new Dictionary<string, string>
                {
                    { FirebaseAnalyticsParameterName.ModuleType, "PublicEvents" },
                    { FirebaseAnalyticsParameterName.Origin, filterOrigin },
                    { FirebaseAnalyticsParameterName.ItemName, preselectName },
                });
            }
        }

        /// <summary>
        /// The constructor does not await this, so the favorites button is added at once and the
        /// filter button only after the backend call completes.
        /// </summary>
        private async void InitToolbarItems()
        {
            ToolbarItem favoriteItem = new ToolbarItem
            {
                Text = "Filter_Favorites".LocalizeResx(),
                Command = viewModel.FavoriteClickedCommand
            };

            // The icon follows IsFavoriteActive on the view model through the application-level
            // FavoriteIconConverter resource.
            favoriteItem.SetBinding(MenuItem.IconImageSourceProperty, "IsFavoriteActive", BindingMode.Default, (IValueConverter)Application.Current.Resources["FavoriteIconConverter"]);

            ToolbarItems.Add(favoriteItem);

            var backendFilters = await new Backend.Managers.FilterManager().GetFilters(Backend.Models.Filters.FilterGroupType.PublicEvents);

            // A null or empty filter list means no filter button is shown.
            if (backendFilters != null && backendFilters.Count > 0)
            {
                ToolbarItem filterItem = new ToolbarItem
                {
                    Text = "Filter_Filters".LocalizeResx(),
                    Command = viewModel.FilterClickedCommand,
                    IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeRegularIcon((string)Application.Current.Resources["FilterIcon"])
                };

                ToolbarItems.Add(filterItem);
            }
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();

            await viewModel.LoadData();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing here and unsubscribing in OnDisappearing keeps one handler attached per
            // appearance.
            SearchBar.TextChanged += SearchBar_TextChanged;

            // Favorites are reloaded only while the favorites filter is on.
            if (viewModel.IsFavoriteActive)
            {
                await viewModel.RefreshFavorites();
            }
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Yielding lets the current text change finish before scrolling, so the scroll runs
            // against the list as it stands afterwards.
            await Task.Yield();

            // A null or empty Items skips the scroll, since there is no first item to target.
            if (viewModel.Items?.Count > 0)
            {
                PublicEventsCollectionView.ScrollTo(viewModel.Items[0], position: ScrollToPosition.Start, animate: false);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            SearchBar.TextChanged -= SearchBar_TextChanged;
        }
    }
}
