namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    using Backend.Managers;
    using Backend.Models;
    using Backend.Models.Filters;
    using DependencyServices;
    using Extensions;
    using Framework.Controls.Forms.ViewModels;
    using Framework.Tools.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Tools;
    using Xamarin.Forms;
    using Views;
    using Views.Abstract;
    using static Views.RootPage;
    using ViewModels.ItemViewModel;
    using Framework.Controls.Forms.Tools;

    /// <summary>
    /// The view model for the film list.
    /// </summary>
    /// <seealso cref="CancellationViewModel"/>
    internal class FilmListViewModel : CancellationViewModel
    {
        #region Fields
        /// <summary>
        /// The all film and film package item models.
        /// </summary>
        private List<FilmItemViewModel> allItems;

        /// <summary>
        /// The film and film package item models after filtering.
        /// </summary>
        private List<FilmItemViewModel> filteredItems;

        /// <summary>
        /// The current filtered items.
        /// If a search text is set but no new filter is chosen this list is the subset of the filtered items.
        /// </summary>
        private List<FilmItemViewModel> currentFilteredItems;

        /// <summary>
        /// The currently shown filtered items.
        /// </summary>
        private List<FilmItemViewModel> showedFilteredItems;

        /// <summary>
        /// A state, determining if all items already have been loaded.
        /// </summary>
        private bool allLoaded;

        /// <summary>
        /// Determines the batch size for loading items.
        /// </summary>
        private static int BatchSize = 20;

        /// <summary>
        /// The chosen filter to show.
        /// </summary>
        private string chosenFilterName;

        /// <summary>
        /// The selected ids of the chosen filter to show.
        /// </summary>
        private List<int> chosenFilterIds;

        /// <summary>
        /// The displayed film and film package list items.
        /// </summary>
        private ObservableRangeCollection<FilmItemViewModel> items;

        /// <summary>
        /// The text of the search bar.
        /// </summary>
        private string searchText;

        /// <summary>
        /// Determines if any filter applied.
        /// </summary>
        private bool isFilterActive;

        /// <summary>
        /// Determines if only favorite events should be shown.
        /// </summary>
        private bool isFavoriteActive;

        /// <summary>
        /// The title of the film list page.
        /// </summary>
        private string filmListPageTitle;
        #endregion Fields

        #region C'Tors
        /// <summary>
        /// Initializes a new instance of the <see cref="FilmListViewModel"/> class.
        /// </summary>
        /// <seealso cref="CancellationViewModel"/>
        public FilmListViewModel()
        {
            this.FilterClickedCommand = new SafetyCommand(this.FilterClicked);
            this.FavoriteClickedCommand = new SafetyCommand(this.FavoriteClicked);

            this.FilmListPageTitle = "FilmList_Title".LocalizeResx();

            this.allLoaded = false;
            this.LoadMoreCommand = new Command(this.LoadMore, () => !this.allLoaded);
            // A failed detail page triggers a full reload of this list; the subscription is tied
            // to this instance through the subscriber argument.
            MessagingCenter.Subscribe<FilmDetailViewModel>(this, "FilmDetailFailed", async (sender) => { await this.ReloadData(); });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilmListViewModel"/> class.
        /// </summary>
        /// <param name="preselectName">The name of the chosen preselected filter/sorting.</param>
        /// <param name="preselectIds">The selected ids of the chosen preselected filter/sorting.</param>
        public FilmListViewModel(string preselectName, List<int> preselectIds) : this()
        {
            this.chosenFilterName = preselectName;
            this.chosenFilterIds = preselectIds;
        }
        #endregion C'Tors

        #region Overrides of CancellationViewModel
        /// <inheritdoc cref="CancellationViewModel.LoadDataInternal"/>
        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            bool output = await this.ReloadData();

            // The preselection is applied only after a successful load and is then cleared, so
            // later reloads of the same page start unfiltered instead of reapplying it.
            if (output && this.chosenFilterName != null && this.chosenFilterIds != null)
            {
                await this.ActivateFilter(this.chosenFilterName, this.chosenFilterIds);
                this.chosenFilterName = null;
                this.chosenFilterIds = null;
            }

            return output;
        }
        #endregion Overrides of CancellationViewModel

        #region PublicMethods
        /// <summary>
        /// Method to load the film and film package data from backend.
        /// </summary>
        public async Task<bool> ReloadData()
        {
            this.SetBackgroundWorking(true, "FilmList_Loading".LocalizeResx());
            await Task.Yield();
            (List<Film> films, List<FilmPackage> packages) = (null, null);

            if (this.IsFavoriteActive)
            {
                (films, packages) = await this.LoadFavoriteData();
            }
            else
            {
                (films, packages) = await this.LoadAllData();
            }

            // Output is true only when both lists arrived; if either is null, allItems keeps its
            // previous value and the list is rebuilt from that.
            bool output = films != null && packages != null ? (this.allItems = this.LoadItems(films, packages)) != null : false;
            // Every reload drops any active section or category filter, so callers that need a
            // filter must apply it again afterwards, as ActivateFilter does.
            this.IsFilterActive = false;

            this.filteredItems = this.currentFilteredItems = this.allItems ?? new List<FilmItemViewModel>();
            // The current search text is reapplied so a reload keeps the user's query; with no
            // text this is the same list instance as filteredItems.
            this.currentFilteredItems = this.Search(this.filteredItems);
            // Only the first batch of 20 is shown; LoadMore appends the rest from
            // currentFilteredItems.
            this.showedFilteredItems = this.currentFilteredItems.Take(BatchSize).ToList();

            if (this.Items == null)
            {
                this.Items = new ObservableRangeCollection<FilmItemViewModel>(this.showedFilteredItems);
            }
            else
            {
                // The existing collection is reused rather than replaced so the bound list view
                // keeps its binding.
                this.Items.RemoveAll();
                foreach (var item in this.showedFilteredItems)
                {
                    this.Items.Add(item);
                }
            }

            // Re-enables LoadMoreCommand, whose CanExecute reads this flag; CanExecuteChanged is
            // never raised here, so the view may see the change late.
            this.allLoaded = false;
            this.SetBackgroundWorking(false, string.Empty);

            return output;
        }

        /// <summary>
        /// Adds or removes new favorite films.
        /// </summary>
        public async Task RefreshFavorites()
        {
            var (films, packages) = await this.LoadFavoriteData();

            if (films != null && packages != null)
            {
                // All four lists are rebuilt from the favorites, so this only keeps the list right
                // while the favorites view is shown.
                this.filteredItems = this.currentFilteredItems = this.allItems = this.LoadItems(films, packages);
                this.currentFilteredItems = this.Search(this.filteredItems);
                this.showedFilteredItems = this.currentFilteredItems.Take(BatchSize).ToList();

                // Differences are applied item by item, matched by Id, instead of clearing, so
                // unchanged rows stay in place and the view only animates what changed.
                var toRemove = new List<FilmItemViewModel>();
                foreach (var item in this.Items)
                {
                    if (this.showedFilteredItems.Count( x => x.Id == item.Id) == 0)
                    {
                        toRemove.Add(item);
                    }
                }

                foreach (var item in toRemove)
                {
                    this.Items.Remove(item); 
                }

                var toAdd = new List<FilmItemViewModel>();
                foreach (var item in this.showedFilteredItems)
                {
                    if (this.Items.Count(x => x.Id == item.Id) == 0)
                    {
                        toAdd.Add(item);
                    }
                }

                foreach (var item in toAdd)
                {
                    this.Items.Add(item);
                }

                // Additions land at the end, so the collection is re-sorted by title to keep the
                // alphabetical order.
                this.Items.Sort((a, b) => a.Title.CompareTo(b.Title));
            }
        }
        #endregion PublicMethods

        #region PrivateMethods
        /// <summary>
        /// Method to load the favorite film and film package data from backend.
        /// </summary>
        private async Task<(List<Film> films, List<FilmPackage> packages)> LoadFavoriteData()
        {
            List<FilmPackage> packages = null;
            FavoriteItemManager favoriteManager = new FavoriteItemManager();

            List<Film> films;
            // Each manager call gets its own assistant scope; if a call fails the result stays
            // null and the callers treat the whole load as failed.
            using (var assistant = new ManagerAssistant(this, favoriteManager, string.Empty, startPageBackgroundWorking: false))
            {
                films = await favoriteManager.GetFavoriteFilms();
            }

            using (var assistant = new ManagerAssistant(this, favoriteManager, string.Empty, startPageBackgroundWorking: false))
            {
                packages = await favoriteManager.GetFavoriteFilmPackages();
            }

            return (films, packages);
        }

        /// <summary>
        /// Method to load all film and film package data from backend.
        /// </summary>
        private async Task<(List<Film> films, List<FilmPackage> packages)> LoadAllData()
        {
            List<FilmPackage> packages = null;
            FilmManager filmManager = new FilmManager();
            FilmPackageManager filmPackageManager = new FilmPackageManager();

            List<Film> films;
            using (var assistant = new ManagerAssistant(this, filmManager, string.Empty, startPageBackgroundWorking: false))
            {
                films = await filmManager.GetFilms();
            }

            using (var assistant = new ManagerAssistant(this, filmPackageManager, string.Empty, startPageBackgroundWorking: false))
            {
                packages = await filmPackageManager.GetFilmPacakges();
            }

            return (films, packages);
        }

        private List<FilmItemViewModel> LoadItems(List<Film> films, List<FilmPackage> packages)
        {
            if (films == null || packages == null)
            {
                return null;
            }

            var models = new List<FilmItemViewModel>();
            foreach (var film in films)
            {
                models.Add(new FilmItemViewModel(film, EventType.Film));
            }

            foreach (var package in packages)
            {
                models.Add(new FilmItemViewModel(package, EventType.FilmPackage));
            }

            // Films and packages are merged into one alphabetical list; Title must not be null for
            // this order or for the later Search and Sort.
            models = models.OrderBy(x => x.Title).ToList();

            // Photos load in the background without being awaited, so the list is returned and
            // shown before any image is ready.
            this.StartLoadPhotos(models);

            return models;
        }

        private void StartLoadPhotos(List<FilmItemViewModel> itemViewModels)
        {
            // Photos load one after another on a worker thread; exceptions from this task are not
            // observed here.
            Task.Run(async () =>
            {
                foreach (var itemViewModel in itemViewModels)
                {
                    await itemViewModel.LoadPhoto();
                }
            });
        }

        #endregion PrivateMethods

        #region Properties

        /// <summary>
        /// The displayed film and film package list items.
        /// </summary>
        public ObservableRangeCollection<FilmItemViewModel> Items
        {
            get => this.items;
            set
            {
                this.items = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The selected film or film package.
        /// </summary>
        public FilmItemViewModel SelectedItem
        {
            // Always reads as null so the list never keeps a highlighted row and tapping the same
            // item again opens it again.
            get => null;
            set
            {
                if (value != null)
                {
                    FenrilorPage.SafeGoToPage(new FilmDetailPage(value.Id, value.Title, value.Type));
                    this.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Text displayed in the search bar on the list page.
        /// </summary>
        public string SearchText
        {
            get => this.searchText;
            set
            {
                this.searchText = value;
                this.OnPropertyChanged();
                if (this.filteredItems == null)
                {
                    return;
                }
                // Search runs over filteredItems, not the current subset, so shortening or
                // changing the text widens the results again.
                if (!string.IsNullOrEmpty(value))
                {
                    this.currentFilteredItems = this.Search(this.filteredItems);
                }
                else
                {
                    this.currentFilteredItems = this.filteredItems;
                }
                this.allLoaded = false;
                this.showedFilteredItems = this.currentFilteredItems.Take(BatchSize).ToList();
                // A new collection replaces the old one on each keystroke, unlike ReloadData which
                // clears and refills it.
                this.Items = new ObservableRangeCollection<FilmItemViewModel>(this.showedFilteredItems);
            }
        }

        /// <summary>
        /// Determines if any filter applied.
        /// </summary>
        public bool IsFilterActive
        {
            get => this.isFilterActive;
            set
            {
                this.isFilterActive = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Determines if only favorite events should be shown.
        /// </summary>
        public bool IsFavoriteActive
        {
            get => this.isFavoriteActive;
            set
            {
                this.isFavoriteActive = value;
                this.OnPropertyChanged();
                // EmptyListText depends on this flag, so its change is raised together with it.
                this.OnPropertyChanged(nameof(this.EmptyListText));
            }
        }

        /// <summary>
        /// Title of the given <see cref="Views.FilmListPage"/>
        /// </summary>
        public string FilmListPageTitle
        {
            get => this.filmListPageTitle;
            set
            {
                this.filmListPageTitle = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The text displayed in the empty list history label.
        /// </summary>
        public string EmptyListText
        {
            get
            {
                if (!this.IsFavoriteActive)
                {
                    return "FilmList_NoFilms".LocalizeResx();
                }
                else
                {
                    return "FilmList_NoFilmsFavorite".LocalizeResx();
                }
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// Command to show the <see cref="Views.FiltersRootPage"/>.
        /// </summary>
        public ICommand FilterClickedCommand { get; private set; }

        /// <summary>
        /// Command to toggle showing only favorite films and reload the data.
        /// </summary>
        public ICommand FavoriteClickedCommand { get; private set; }
        #endregion Events

        #region EventHandling
        /// <summary>
        /// The search command.
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        private async Task FavoriteClicked()
        {
            if (this.IsFavoriteActive)
            {
                this.IsFavoriteActive = false;
                this.FilmListPageTitle = "FilmList_Title".LocalizeResx();
            }
            else
            {
                this.IsFavoriteActive = true;
                this.FilmListPageTitle = "FilmList_Title".LocalizeResx() + " - " + "Filter_Favorites".LocalizeResx();
                // Only turning favorites on is logged; the service may be missing, hence the null
                // check.
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("FilmList_FavoritesApplied");
            }

            await this.ReloadData();
        }

        private async Task FilterClicked()
        {
            var root = new FiltersRootPage("FilmsFilters_Title".LocalizeResx(), FilterGroupType.Film);
            // Every platform except iOS hides the navigation bar for the filter page.
            bool hideNavbar = Device.RuntimePlatform != Device.iOS;
            await RootNavigationPage.PushAsync(root,hideNavbar);
        }

        /// <summary>
        /// Executed when the list should be extended with another item batch because the end of the list has been reached.
        /// </summary>
        public ICommand LoadMoreCommand { get; private set; }
        #endregion EventHandling

        #region Methods
        private async Task ActivateFilter(string filterName, List<int> filterIds)
        {
            // Filters apply to the full list only, so favorites mode is left and the full data
            // reloaded first.
            if (this.IsFavoriteActive)
            {
                this.IsFavoriteActive = false;
                await this.ReloadData();
            }

            // A filter is a set of item ids; ids not in allItems are silently ignored, and an
            // empty id list yields an empty page.
            var filtered = this.allItems.Where(a => filterIds.Contains(a.Id)).ToList();
            this.IsFilterActive = true;
            this.FilmListPageTitle = "FilmList_Title".LocalizeResx() + " - " + filterName;

            this.filteredItems = filtered;
            // The search text stays active under the new filter.
            this.currentFilteredItems = this.Search(filtered);
            this.showedFilteredItems = this.currentFilteredItems.Take(BatchSize).ToList();
            if (this.Items == null)
            {
                this.Items = new ObservableRangeCollection<FilmItemViewModel>(this.showedFilteredItems);
            }
            else
            {
                this.Items.RemoveAll();
                this.Items.AddRange(this.showedFilteredItems);
            }
            this.allLoaded = false;
        }

        /// <summary>
        /// Method to search for text in the title, directors and actors.
        /// </summary>
        /// <param name="items">The list to search in.</param>
        private List<FilmItemViewModel> Search(List<FilmItemViewModel> items)
        {
            if (string.IsNullOrEmpty(this.searchText))
            {
                return items;
            }

            // A new search result must be pagable from the start, so the LoadMore guard is reset.
            this.allLoaded = false;

            // Matches case-insensitively in the current culture; items without directors or actors
            // are matched on the title alone.
            return items.Where(item => 
                (item.Title.IndexOf(this.searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0) 
                || (item.Directors?.IndexOf(this.searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0) 
                || (item.Actors?.IndexOf(this.searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0)
                ).ToList();
        }

        /// <summary>
        /// Method to add another self-defined amount of films or film packages.
        /// </summary>
        private void LoadMore()
        {
            if (this.currentFilteredItems != null && this.showedFilteredItems != null)
            {
                // Resumes after the items already shown; with 45 matches, the third call takes
                // items 41 to 45 and sets allLoaded.
                var list = this.currentFilteredItems.Skip(this.showedFilteredItems.Count).Take(BatchSize).ToList();

                // A short batch marks the end; when the total is an exact multiple of 20, one more
                // call returns an empty batch before the end is detected.
                if (list.Count < BatchSize)
                {
                    this.allLoaded = true;
                }
                else
                {
                    this.allLoaded = false;
                }

                this.showedFilteredItems.AddRange(list);
                this.Items.AddRange(list);
            }
        }
        #endregion Methods
    }
}
