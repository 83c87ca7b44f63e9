using Xamarin.Forms;
namespace Skeleton.Mobile.Fenrilor.Views
{
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class FilmListPage : global::Skeleton.Mobile.Fenrilor.Views.Abstract.FenrilorPage
    {
        
        private global::Skeleton.Mobile.Fenrilor.ViewModels.FilmListViewModel viewModel;
        
        private long searchTimeStamp;
        
        public FilmListPage()
        {
            this.InitializeComponent();
            this.viewModel = new global::Skeleton.Mobile.Fenrilor.ViewModels.FilmListViewModel();
            base.BindingContext = this.viewModel;
            // Not awaited: the page is shown while the filter groups load, and the filter button
            // appears afterwards.
            this.InitToolbarItems();
        }
        
        public FilmListPage(string preselectName, global::System.Collections.Generic.List<int> preselectIds, string filterOrigin)
        {
            this.InitializeComponent();
            this.viewModel = new global::Skeleton.Mobile.Fenrilor.ViewModels.FilmListViewModel(preselectName, preselectIds);
            base.BindingContext = this.viewModel;
            // Logs the preselected filter and its origin. Without a registered analytics service
            // the event is skipped.
            global::Xamarin.Forms.DependencyService.Get<global::Skeleton.Mobile.Fenrilor.DependencyServices.IFirebaseAnalyticsService>()?.LogEvent("FilterSelected", new global::System.Collections.Generic.Dictionary<string, string>
            {
                {
                    global::Skeleton.Mobile.Fenrilor.Tools.FirebaseAnalyticsParameterName.ModuleType,
                    "FilmList"
                },
                {
                    global::Skeleton.Mobile.Fenrilor.Tools.FirebaseAnalyticsParameterName.Origin,
                    filterOrigin
                },
                {
                    global::Skeleton.Mobile.Fenrilor.Tools.FirebaseAnalyticsParameterName.ItemName,
                    preselectName
                }
            });
        }
        
        private async void InitToolbarItems()
        {
            global::Xamarin.Forms.ToolbarItem favoriteToolbarItem = new global::Xamarin.Forms.ToolbarItem
            {
                Text = global::Skeleton.Mobile.Fenrilor.Tools.StringExtensions.LocalizeResx("Filter_Favorites"),
                Command = viewModel.FavoriteClickedCommand
            };
            // The icon follows IsFavoriteActive through the converter; the resource key must
            // exist.
            favoriteToolbarItem.SetBinding(global::Xamarin.Forms.MenuItem.IconImageSourceProperty, "IsFavoriteActive", converter: (global::Xamarin.Forms.IValueConverter)global::Xamarin.Forms.Application.Current.Resources["FavoriteIconConverter"]);
            ToolbarItems.Add(favoriteToolbarItem);
            // Awaited only after the favourites item is added, so that item shows at once.
            global::System.Collections.Generic.List<global::Skeleton.Mobile.Fenrilor.Backend.Models.Filters.IFilterContainer> filterGroups = await new global::Skeleton.Mobile.Fenrilor.Backend.Managers.FilterManager().GetFilters(global::Skeleton.Mobile.Fenrilor.Backend.Models.Filters.FilterGroupType.FilmFilter);
            // Null or no filter groups means no filter button.
            if (filterGroups?.Count > 0)
            {
                global::Xamarin.Forms.ToolbarItem settingsToolbarItem = new global::Xamarin.Forms.ToolbarItem
                {
                    Text = global::Skeleton.Mobile.Fenrilor.Tools.StringExtensions.LocalizeResx("Filter_Filters"),
                    Command = viewModel.FilterClickedCommand,
                    IconImageSource = global::Skeleton.Mobile.Fenrilor.Tools.ToolbarFontImageSourceFactory.GetAwesomeRegularIcon((string)global::Xamarin.Forms.Application.Current.Resources["FilterIcon"])
                };
                ToolbarItems.Add(settingsToolbarItem);
            }
        }
        
        public async override global::System.Threading.Tasks.Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            await viewModel.LoadData();
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Added on each appearance and removed on disappearing, so the handler is attached
            // once while the page is shown.
            this.SearchBar.TextChanged += SearchBar_TextChanged;
            if (viewModel.IsFavoriteActive)
            {
                // Only with the favourites filter on is the list reloaded on each appearance.
                await viewModel.RefreshFavorites();
            }
        }
        
        private async void SearchBar_TextChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
        {
            // Yields first, so whatever else handles the same text change runs before the scroll.
            await global::System.Threading.Tasks.Task.Yield();
            if (global::Xamarin.Forms.Device.RuntimePlatform == global::Xamarin.Forms.Device.iOS)
            {
                // Each change stamps the time. After 500 ms only a change whose stamp is still the
                // latest scrolls. Example: keys typed 100 ms apart scroll once, 500 ms after the
                // last key.
                long localTimeStamp = this.searchTimeStamp = global::System.DateTime.Now.Ticks;
                await global::System.Threading.Tasks.Task.Delay(500);
                if (localTimeStamp == this.searchTimeStamp)
                {
                    if (viewModel.Items?.Count > 0)
                    {
                        // Jumps to the top without animation, and only when the list has items.
                        this.FilmsCollectionView.ScrollTo(viewModel.Items[0], null, global::Xamarin.Forms.ScrollToPosition.Start, false);
                    }
                }
            }
            else
            {
                // On other platforms every change scrolls at once.
                if (viewModel.Items?.Count > 0)
                {
                    this.FilmsCollectionView.ScrollTo(viewModel.Items[0], null, global::Xamarin.Forms.ScrollToPosition.Start, false);
                }
            }
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.SearchBar.TextChanged -= this.SearchBar_TextChanged;
        }
    }
}
