/*
 * Drives a page that lists public events. It loads either every public event or only the favorites
 * through the backend managers and wraps each one in an item view model. The items are then
 * narrowed in stages: an optional id filter, then a case-insensitive text search, then paging in
 * batches. The visible slice is exposed as the bound Items collection. ReloadData rebuilds the
 * whole chain, ActivateFilter and the SearchText setter rebuild from a later stage, and LoadMore
 * appends the next batch. Full reloads come from the first data load, the favorites toggle and a
 * detail-page failure message, while a schedule status message only recomputes overlap flags.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Tools.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Each list stage is derived from the previous one, and showedFilteredItems must hold exactly
    /// the items in Items, because LoadMore uses its count as the offset into currentFilteredItems.
    /// </summary>
    class PublicEventListViewModel : CancellationViewModel
    {
        #region variables
        /// <summary>
        /// Page size for the first slice and every LoadMore step; with 45 matches the list shows
        /// 20, then 40, then 45.
        /// </summary>
        static int BatchSize = 20;

        /// <summary>
        /// Every item view model from the last successful load, sorted by title; the base that the
        /// id filter narrows.
        /// </summary>
        List<PublicEventItemViewModel> allItems;
        List<PublicEventItemViewModel> filteredItems; // after filtration
        List<PublicEventItemViewModel> currentFilteredItems; // after search
        List<PublicEventItemViewModel> showedFilteredItems; // paginated
        /// <summary>
        /// Set once a LoadMore step returns less than a full batch; every rebuild of the list
        /// clears it, and LoadMoreCommand's can-execute check reads it.
        /// </summary>
        bool allLoaded;

        // variables for if user picked a filter in filters
        string chosenFilterName;
        /// <summary>
        /// Preselected filter from the second constructor, applied once after the first successful
        /// load and then cleared.
        /// </summary>
        List<int> chosenFilterIds;
        #endregion

        #region bound properties
        ObservableRangeCollection<PublicEventItemViewModel> items = null;
        public ObservableRangeCollection<PublicEventItemViewModel> Items
        {
            get => items;
            // Assigning a new collection raises the change so the view rebinds; ActivateFilter and
            // ReloadData instead refill the existing instance once there is one.
            set
            {
                items = value;
                OnPropertyChanged();
            }
        }        

        public PublicEventItemViewModel SelectedItem
        {
            // Always reads null, so raising the change after navigating makes a bound view re-read
            // null instead of holding the tapped item as its selection.
            get => null;
            set
            {
                if (value != null)
                {
                    FenrilorPage.SafeGoToPage(new PublicEventDetailPage(value.Model, value));
                    OnPropertyChanged();
                }
            }
        }
        private string searchText;
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;                
                OnPropertyChanged();

                // Before the first load there is nothing to narrow; the text is only stored, and
                // Search applies it when ReloadData runs.
                if (filteredItems == null)
                    return;

                // Search reads the field just set, so it narrows filteredItems (already
                // id-filtered) by the new text; an empty text restores the filtered list itself.
                if (!String.IsNullOrEmpty(value))
                {
                    currentFilteredItems = Search(filteredItems);
                }                
                else
                {
                    currentFilteredItems = filteredItems;
                }

                allLoaded = false;
                // ToList copies the first batch, so LoadMore can append to it without altering
                // currentFilteredItems.
                showedFilteredItems = currentFilteredItems.Take(BatchSize).ToList();
                
                // A new collection is assigned here, unlike the in-place refill done by ReloadData
                // and ActivateFilter.
                Items = new ObservableRangeCollection<PublicEventItemViewModel>(showedFilteredItems);
            }
        }

        private bool isFilterActive;
        public bool IsFilterActive
        {
            get { return isFilterActive; }
            set
            {
                isFilterActive = value;                
                OnPropertyChanged();
            }
        }

        private bool isFavoriteActive;
        public bool IsFavoriteActive
        {
            get { return isFavoriteActive; }
            set
            {
                isFavoriteActive = value;
                // The empty-list message follows the mode, so an empty favorites view says there
                // are no favorites rather than no events.
                if (value)
                {
                    EmptyListText = "PublicEventList_NoEventsFavorite".LocalizeResx();
                }
                else
                {
                    EmptyListText = "PublicEventList_NoEvents".LocalizeResx();
                }
                OnPropertyChanged();
            }
        }

        private string publicEventListPageTitle;
        public string PublicEventListPageTitle
        {
            get { return publicEventListPageTitle; }
            set
            {
                publicEventListPageTitle = value;
                OnPropertyChanged();
            }
        }

        string emptyListText;
        public string EmptyListText
        {
            get { return emptyListText; }
            set
            {
                emptyListText = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region bound commands
        public ICommand FilterClickedCommand { get; private set; }
        public ICommand FavoriteClickedCommand { get; private set; }
        public ICommand SearchCommand { get; private set; }
        public ICommand LoadMoreCommand { get; private set; }        

        async Task FavoriteClicked()
        {
            // switch the flag
            if (IsFavoriteActive)
            {
                IsFavoriteActive = false;
                PublicEventListPageTitle = "PublicEventList_Title".LocalizeResx();
            }
            else
            {
                IsFavoriteActive = true;
                PublicEventListPageTitle = "PublicEventList_Title".LocalizeResx() + " - " + "Filter_Favorites".LocalizeResx();
                // Logged only when favorites are switched on, and skipped when no analytics
                // service is registered.
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("PublicEvents_FavoritesApplied");
            }
            // ReloadData also clears any id filter, so toggling favorites in either direction
            // drops an active filter.
            await ReloadData();
        }

        async Task FilterClicked()
        {
            FiltersRootPage filtersRootPage = new FiltersRootPage(
                "PublicEventFilters_Title".LocalizeResx(), FilterGroupType.Event
                );

            // Passed as the second argument of PushAsync: true on every platform except iOS.
            bool showGoodbyeMessage = Device.RuntimePlatform != Device.iOS;
            await RootPage.RootNavigationPage.PushAsync(filtersRootPage, showGoodbyeMessage);
        }

        /// <summary>
        /// Narrows allItems to the events whose Id appears in filterIds and shows the first batch;
        /// an empty filterIds yields an empty list, and duplicate ids change nothing.
        /// </summary>
        async Task ActivateFilter(string filterName, List<int> filterIds)
        {
            // disable the favorites not to conflict with other filters
            if (IsFavoriteActive)
            {
                // Leaving favorites mode reloads every public event first, so the filter runs
                // against the full set rather than only the favorites.
                IsFavoriteActive = false;
                await ReloadData();
            }

            List<PublicEventItemViewModel> tmpItems = allItems.Where(a => filterIds.Contains(a.Id)).ToList();
            // Set after any reload above, because ReloadData sets this flag to false.
            IsFilterActive = true;            

            PublicEventListPageTitle = "PublicEventList_Title".LocalizeResx() + " - " + filterName;
            
            filteredItems = tmpItems;
            // The current search text still applies, so a search typed before choosing the filter
            // narrows the filtered items too.
            currentFilteredItems = Search(tmpItems);
            showedFilteredItems = currentFilteredItems.Take(BatchSize).ToList();
            if (Items == null)
            {
                Items = new ObservableRangeCollection<PublicEventItemViewModel>(showedFilteredItems);
            }
            else
            {
                // Cleared and refilled in place, so the view keeps the same collection instance.
                Items.RemoveAll();
                Items.AddRange(showedFilteredItems);
            }
            // Reset so paging continues from the new first batch.
            allLoaded = false;
        }

        /// <summary>
        /// Returns the same list instance when there is no text, otherwise a new list of items
        /// whose Title or Description contains the text under the current culture, ignoring case;
        /// "conf" matches "Conference".
        /// </summary>
        private List<PublicEventItemViewModel> Search(List<PublicEventItemViewModel> items)
        {
            if (String.IsNullOrEmpty(searchText))
            {
                return items;
            }
            allLoaded = false;
            // For a null Description, the ?. yields a null int? and the >= 0 comparison is false,
            // so only the Title can match such an item.
            return items.Where(item => item.Title.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0
                || item.Description?.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
        }

        /// <summary>
        /// Appends the next batch after the items already shown. With 40 matches, the first call
        /// adds items 21 to 40, a full batch, so allLoaded stays false; the second call adds none
        /// and sets allLoaded.
        /// </summary>
        private void LoadMore()
        {
            // Both lists are null before the first load, and then nothing happens.
            if (currentFilteredItems != null && showedFilteredItems != null)
            {
                List<PublicEventItemViewModel> remainingItems = currentFilteredItems.Skip(showedFilteredItems.Count).Take(BatchSize).ToList();
                
                if (remainingItems.Count < BatchSize)
                {
                    allLoaded = true;
                }
                else
                {
                    allLoaded = false;
                }

                // Both lists grow by the same items, so their counts stay equal for the next
                // offset.
                showedFilteredItems.AddRange(remainingItems);
                Items.AddRange(remainingItems);
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Only commands, default texts and message subscriptions are set up here; no data is
        /// loaded.
        /// </summary>
        public PublicEventListViewModel()
        {
            FilterClickedCommand = new SafetyCommand(FilterClicked);
            FavoriteClickedCommand = new SafetyCommand(FavoriteClicked);
            PublicEventListPageTitle = "PublicEventList_Title".LocalizeResx();
            EmptyListText = "PublicEventList_NoEvents".LocalizeResx();

            allLoaded = false;
            LoadMoreCommand = new Command(LoadMore, () => !allLoaded);

            // A failed detail page triggers a full reload of the list.
            MessagingCenter.Subscribe<PublicEventDetailViewModel>(this, "PublicEventDetailFailed", async (PublicEventDetailViewModel sender) =>
            {
                await ReloadData();
            });

            // A schedule change only recomputes overlap flags; the list contents stay as they are.
            MessagingCenter.Subscribe<IScheduleItemViewModel>(this, "MyScheduleStatusChanged", async (IScheduleItemViewModel sender) =>
            {
                await RefreshOverlapping();
            });
        }

        /// <summary>
        /// Chains to the default constructor, then stores a filter that LoadDataInternal applies
        /// after the first successful load.
        /// </summary>
        public PublicEventListViewModel(string preselectName, List<int> preselectIds) : this()
        {
            chosenFilterIds = preselectIds;
            chosenFilterName = preselectName;
        }
        #endregion

        /// <summary>
        /// Runs the base load, then ReloadData; the preselected filter is applied only when the
        /// reload succeeded, and clearing it afterwards keeps later loads unfiltered.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();
            
            bool returnVal = await ReloadData();

            if (returnVal)
            {
                // if user chose filter from filters the prefilter we use it
                if (chosenFilterName != null && chosenFilterIds != null)
                {
                    await ActivateFilter(chosenFilterName, chosenFilterIds);
                    chosenFilterName = null;
                    chosenFilterIds = null;
                }               
            }

            return returnVal;
        }

        /// <summary>
        /// Reload all data of view model
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ReloadData()
        {
            // The busy state shown here is turned off again just before the method returns.
            SetBackgroundWorking(true, "PublicEventList_Loading".LocalizeResx());

            // Returns control to the caller before any loading work, so the method never completes
            // synchronously.
            await Task.Yield();

            // load public events data
            List<PublicEvent> publicEvents;
            // The favorites flag alone chooses the source; the id filter is not consulted here.
            if (IsFavoriteActive)
            {
                publicEvents = await LoadFavoriteData();
            }
            else
            {                
                publicEvents = await LoadAllData();
            }            

            bool value;
            // if we did not get any events we simply finish and set value to false
            if (publicEvents != null)
            {
                allItems = await LoadItems(publicEvents);
                value = allItems != null;
            }
            else
            {
                value = false; // this means that we will break the loading
            }

            IsFilterActive = false;            
            // When loading fails, allItems keeps the previous load's items, so the list still
            // shows them while false is returned; only a failure before any success leaves an
            // empty list.
            currentFilteredItems = filteredItems = allItems ?? new List<PublicEventItemViewModel>();
            // Re-applies the current search text to the fresh data.
            currentFilteredItems = Search(filteredItems);
            showedFilteredItems = currentFilteredItems.Take(BatchSize).ToList();
            if (Items == null)
            {
                Items = new ObservableRangeCollection<PublicEventItemViewModel>(showedFilteredItems);
            }
            else
            {
                // Refilled in place one item at a time, keeping the bound collection instance.
                Items.RemoveAll();
                foreach (var item in showedFilteredItems)
                {
                    Items.Add(item);
                }
            }
            allLoaded = false;

            SetBackgroundWorking(false, "");

            return value;
        }

        /// <summary>
        /// Refreshes the favorites in the currently shown items
        /// </summary>
        /// <returns></returns>
        public async Task RefreshFavorites()
        {
            // load public events data
            var favoriteEvents = await LoadFavoriteData();
            
            // Nothing changes when the favorites could not be loaded.
            if (favoriteEvents != null)
            {

                // All four list stages are replaced with the favorites, whatever IsFavoriteActive
                // or an active filter says, and the current search text is then re-applied.
                List<PublicEventItemViewModel> tmpItems = await LoadItems(favoriteEvents);

                // update the lists which we have from public event list
                filteredItems = currentFilteredItems = allItems = tmpItems;

                currentFilteredItems = Search(filteredItems);
                showedFilteredItems = currentFilteredItems.Take(BatchSize).ToList();
                // Items is synced by Id instead of being cleared: items missing from the new first
                // batch are removed and absent ones are added, so view models already on screen
                // stay as the same instances.
                List<PublicEventItemViewModel> itemsToRemove = new List<PublicEventItemViewModel>();
                foreach (var item in Items)
                {
                    if (showedFilteredItems.Count(x => x.Id == item.Id) == 0)
                    {
                        itemsToRemove.Add(item);
                    }
                }
                // Removals are collected first, because changing Items while enumerating it
                // throws.
                foreach (var item in itemsToRemove)
                {
                    Items.Remove(item);
                }

                List<PublicEventItemViewModel> itemsToAdd = new List<PublicEventItemViewModel>();
                foreach (var item in showedFilteredItems)
                {
                    if (Items.Count(x => x.Id == item.Id) == 0)
                    {
                        itemsToAdd.Add(item);
                    }
                }

                foreach (var item in itemsToAdd)
                {
                    Items.Add(item);
                }

                // Added items land at the end, so the list is re-sorted by Title using
                // string.CompareTo, which compares culture-sensitively.
                Items.Sort((a, b) => a.Title.CompareTo(b.Title));
            }
        }

        /// <summary>
        /// Load favorite data
        /// </summary>
        /// <returns></returns>
        private async Task<List<PublicEvent>> LoadFavoriteData()
        {
            List<PublicEvent> favoriteEvents = null;
            var publicEventManager = new FavoriteItemManager();
            // The manager call runs inside a ManagerAssistant scope bound to this view model; the
            // result is whatever the manager returns, and ReloadData treats null as failure.
            using (new ManagerAssistant(this, publicEventManager, string.Empty, false, false, true, true))
            {
                favoriteEvents = await publicEventManager.GetFavoritePublicEvents();
            }
            return favoriteEvents;
        }

        /// <summary>
        /// Load all (non-favorite) data
        /// </summary>
        /// <returns></returns>
        private async Task<List<PublicEvent>> LoadAllData()
        {
            List<PublicEvent> publicEvents = null;
            var publicEventManager = new EventManager();

            // Same pattern as LoadFavoriteData, but fetching every public event.
            using (new ManagerAssistant(this, publicEventManager, string.Empty, false, false, true, true))
            {
                publicEvents = await publicEventManager.GetPublicEvents();
            }
            return publicEvents;
        }

        /// <summary>
        /// Async loader of the items.
        /// </summary>
        /// <param name="publicEvents"></param>
        /// <returns></returns>
        private async Task<List<PublicEventItemViewModel>> LoadItems(List<PublicEvent> publicEvents)
        {
            // Null in gives null out, which callers treat as failure.
            if (publicEvents == null)
            {
                return null;
            }

            // first load item models (fast)
            List<PublicEventItemViewModel> output = new List<PublicEventItemViewModel>();
            // Events are processed one at a time: each view model is created and its CouldOverlap
            // flag computed before the next one starts.
            foreach (PublicEvent publicEvent in publicEvents)
            {
                var itemVM = await PublicEventItemViewModel.CreatePublicEventItemViewModel(publicEvent, true, false);
                itemVM.CouldOverlap = await MyProgramExtensions.CouldOverlap(itemVM, this);
                output.Add(itemVM);
            }

            // Sorted by Title before the photos start, so photos load in the displayed order.
            output = output.OrderBy(x => x.Title).ToList(); // first order then

            // then load images async (slow)
            StartLoadPhotos(output);

            return output;
        }

        /// <summary>
        /// Load the photo async (fire and forget)
        /// </summary>
        /// <param name="itemViewModels"></param>
        private void StartLoadPhotos(List<PublicEventItemViewModel> itemViewModels)
        {
            // this will run in background
            _ = Task.Run(async () =>
            {
                // Photos load one after another on a thread-pool task that nothing awaits, so
                // LoadItems returns while they are still loading.
                foreach (PublicEventItemViewModel item in itemViewModels)
                {
                    await item.LoadPhoto();
                }
            });
        }

        /// <summary>
        /// Rewrites all public event items if they overlap with my program (used when adding/removing)
        /// </summary>
        /// <returns></returns>
        public async Task RefreshOverlapping()
        {           
            // recheck all for current overlaps           
            foreach (var item in (allItems ?? new List<PublicEventItemViewModel>()).Union(Items))
            {
                // Union drops items that are equal under the default comparer, so an item in both
                // allItems and Items is checked once, and items shown in Items but absent from
                // allItems are updated too; each check is awaited in turn.
                item.CouldOverlap = await MyProgramExtensions.CouldOverlap(item, this);
            }            
        }        
    }
}
