/*
 * Backs a day-grouped list of schedule items with text search, remembered group expansion and an
 * in-place refresh of favorites. allGroups holds the unfiltered groups, and ItemsGroups is what
 * gets shown: either that same collection or a filtered copy rebuilt by SearchInGroups. Each
 * SearchText change calls Start on a DelayedAction built around SearchAndExpandGroups. Expand
 * events from subscribed groups are tracked by name in expandedGroupNames, so ExpandGroups can
 * re-expand those groups once the search is cleared. RefreshData can first merge reloaded
 * favorites into ItemsGroups, then recomputes overlap flags and icons for every item in allGroups.
 */
namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    using Skeleton.Mobile.Fenrilor.Extensions;
    using Skeleton.Mobile.Fenrilor.Tools;
    using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
    using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
    using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
    using Skeleton.Mobile.Framework.Error.Log;
    using Skeleton.Mobile.Framework.Tools.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class ProgramListViewModel : CancellationViewModel
    {
        /// <summary>
        /// Unfiltered groups. Search reads from this field and RefreshData iterates it, while
        /// ItemsGroups may be a filtered copy.
        /// </summary>
        private ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>> allGroups;
        /// <summary>
        /// Groups are tracked by name, not by reference, so expansion can be matched again after a
        /// search rebuilds the group objects.
        /// </summary>
        private List<string> expandedGroupNames;
        private DelayedAction searchAction;
        private ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>> itemsGroups;
        private bool isUpcoming;
        private bool isFavorites;
        private string searchText;

        /// <summary>
        /// IsProgramEmpty is derived from this collection, so the setter raises it too.
        /// </summary>
        public ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>> ItemsGroups
        {
            get => itemsGroups;
            private set
            {
                itemsGroups = value;
                OnPropertyChanged(nameof(ItemsGroups));
                OnPropertyChanged(nameof(IsProgramEmpty));
            }
        }

        public bool IsUpcoming
        {
            get => isUpcoming;
            set
            {
                isUpcoming = value;
                OnPropertyChanged(nameof(IsUpcoming));
                OnPropertyChanged(nameof(EmptyText));
            }
        }

        public bool IsFavorites
        {
            get => isFavorites;
            set
            {
                isFavorites = value;
                OnPropertyChanged(nameof(IsFavorites));
                OnPropertyChanged(nameof(IsProgramEmpty));
                OnPropertyChanged(nameof(EmptyText));
            }
        }

        /// <summary>
        /// The getter always returns null, so after an item is picked and its detail opened, the
        /// bound selection reads back as null.
        /// </summary>
        public IScheduleItemViewModel SelectedItem
        {
            get => null;
            set
            {
                if (value != null)
                {
                    value.OpenDetail();
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        /// <summary>
        /// Empty when there is no collection or when it has zero groups.
        /// </summary>
        public bool IsProgramEmpty => ItemsGroups == null || ItemsGroups.Count == 0;

        /// <summary>
        /// Picks one of four resource keys from IsFavorites and IsUpcoming. For example,
        /// IsFavorites true with IsUpcoming false gives ProgramList_EmptyFavoritesPast.
        /// </summary>
        public string EmptyText
        {
            get
            {
                if (IsFavorites)
                {
                    if (!IsUpcoming)
                    {
                        return "ProgramList_EmptyFavoritesPast".LocalizeResx();
                    }
                    else
                    {
                        return "ProgramList_EmptyFavoritesUpcoming".LocalizeResx();
                    }
                }
                else
                {
                    if (!IsUpcoming)
                    {
                        return "ProgramList_EmptyPast".LocalizeResx();
                    }
                    else
                    {
                        return "ProgramList_EmptyUpcoming".LocalizeResx();
                    }
                }
            }
        }

        /// <summary>
        /// Every assignment restarts the delayed search, even if the value is unchanged.
        /// </summary>
        public string SearchText
        {
            get => searchText;
            set
            {
                searchText = value;
                OnPropertyChanged(nameof(SearchText));
                StartSearchDelayedAction();
            }
        }


        /// <summary>
        /// items must be non-null because it is enumerated to attach handlers. Handlers are
        /// attached before the first group is expanded, so any expand event raised by that call
        /// reaches GroupItemViewModel_ExpandChanged.
        /// </summary>
        public ProgramListViewModel(ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>> items, bool isUpcoming, bool isFavorites) : base()
        {
            expandedGroupNames = new List<string>();

            IsFavorites = isFavorites;
            IsUpcoming = isUpcoming;

            // Both fields point to one instance, so while no search is active, in-place edits to
            // ItemsGroups are also edits to allGroups.
            ItemsGroups = allGroups = items;
            searchAction = new DelayedAction(SearchAndExpandGroups);
            foreach (var group in allGroups)
            {
                group.GroupExpandChanged += GroupItemViewModel_ExpandChanged;
            }

            if (isUpcoming)
            {
                if (ItemsGroups?.Count > 0)
                {
                    ItemsGroups[0].Expand(true);
                }
            }
        }

        /// <summary>
        /// Replaces the source groups, reapplies the current search text and the remembered
        /// expansions, then sets IsFavorites last. That setter raises IsProgramEmpty and EmptyText
        /// for the new data.
        /// </summary>
        internal void SetData(ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>> newData, bool isFavorites)
        {
            allGroups = newData;
            foreach (var item in allGroups)
            {
                item.GroupExpandChanged += GroupItemViewModel_ExpandChanged;
            }

            SearchAndExpandGroups();

            IsFavorites = isFavorites;
        }

        /// <summary>
        /// The favorites reload runs only when both IsFavorites and forceRefresh are true. The item
        /// pass always runs, over allGroups after any reload.
        /// </summary>
        public async Task RefreshData(bool forceRefresh = false)
        {
            if (IsFavorites && forceRefresh)
            {
                await RefreshFavorites();
            }

            foreach (var group in allGroups)
            {
                foreach (var item in group)
                {
                    // Each overlap check is awaited in turn, one item after another.
                    item.CouldOverlap = await MyProgramExtensions.CouldOverlap(item, this);

                    // Only these two item types have their icon refreshed; other types are left
                    // untouched.
                    if (item is ProgramUpcomingItemViewModel upcomingItem)
                    {
                        upcomingItem.RefreshIcon();
                    }
                    else if (item is PublicEventItemViewModel publicEventItem)
                    {
                        publicEventItem.RefreshIcon();
                    }
                }
            }
        }

        #region Private

        /// <summary>
        /// Reloads the list and reconciles ItemsGroups in place, rather than replacing it. Groups
        /// are matched by Name and items by Id. Stale groups are removed, new groups appended, and
        /// then items inside each group are diffed before the list is sorted by day.
        /// </summary>
        private async Task RefreshFavorites()
        {
            // Returns control to the caller before the reload work begins.
            await Task.Yield();
            await AccountPermissionsAssistant.RefreshAccountScreenings();
            var items = await FenrilorItemsTools.GetFestivalProgramItemsList(this, IsFavorites, upcoming: IsUpcoming);
            // Sorting before grouping by calendar date makes the groups follow day order, with
            // items in OrderDate order inside each group.
            var groups = items.OrderBy(x => x.OrderDate)
                                             .GroupBy(x => x.OrderDate.Date)
                                             .ToList();
            var refreshedGroups = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();
            foreach (var g in groups)
            {
                refreshedGroups.Add(new GroupItemViewModel<IScheduleItemViewModel>(g));
            }

            // Remove groups that no longer exist
            var toRemoveGroups = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();
            // A shown group whose Name is absent from the reloaded groups is dropped, for example
            // a day whose last favorite was removed.
            foreach (var group in ItemsGroups)
            {
                if (refreshedGroups.Count(x => x.Name == group.Name) == 0)
                {
                    toRemoveGroups.Add(group);
                }
            }

            // Removals are collected first, because removing from a collection while enumerating
            // it throws.
            foreach (var group in toRemoveGroups)
            {
                ItemsGroups.Remove(group);
            }


            // Add new groups
            var toAddGroups = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();
            foreach (var group in refreshedGroups)
            {
                if (ItemsGroups.Count(x => x.Name == group.Name) == 0)
                {
                    toAddGroups.Add(group);
                }
            }

            // New groups go to the end, and photos are loaded for each of their items.
            foreach (var group in toAddGroups)
            {
                ItemsGroups.Add(group);

                foreach (var item in group)
                {
                    if (item is IPhotoItemViewModel itemPhoto)
                    {
                        await itemPhoto.LoadPhoto();
                    }
                }
            }


            // Compare Item to Item
            foreach (var group in ItemsGroups)
            {
                // After the group passes above, every shown name exists among the reloaded groups.
                // A newly added group is the same instance here, so its diff finds nothing.
                // SingleOrDefault throws if two reloaded groups share a Name.
                var refreshedGroup = refreshedGroups.SingleOrDefault(x => x.Name == group.Name);

                var toRemove = new ObservableCollection<IScheduleItemViewModel>();
                foreach (var item in group)
                {
                    // Items are removed when their Id no longer appears in the reloaded group.
                    if (refreshedGroup.Count(x => x.Id == item.Id) == 0)
                    {
                        toRemove.Add(item);
                    }
                }

                foreach (var item in toRemove)
                {
                    group.Remove(item);
                }

                var toAdd = new ObservableCollection<IScheduleItemViewModel>();
                foreach (var item in refreshedGroup)
                {
                    if (group.Count(x => x.Id == item.Id) == 0)
                    {
                        toAdd.Add(item);
                    }
                }

                foreach (var item in toAdd)
                {
                    group.Add(item);
                    if (item is IPhotoItemViewModel itemPhoto)
                    {
                        await itemPhoto.LoadPhoto();
                    }
                }
            }


            // Groups appended above end up at the tail, so the list is re-sorted by day to
            // restore order (each group keeps at least one item after the passes above).
            ItemsGroups.Sort((a, b) => a[0].OrderDate.Date.CompareTo(b[0].OrderDate.Date));
            // In-place edits bypass the ItemsGroups setter, so the change notifications are raised
            // by hand.
            OnPropertyChanged(nameof(ItemsGroups));
            // Whatever ItemsGroups holds at this point, including a search-filtered copy, becomes
            // the source for later searches.
            allGroups = ItemsGroups;
            OnPropertyChanged(nameof(IsProgramEmpty));
            OnPropertyChanged(nameof(EmptyText));
        }

        private void SearchAndExpandGroups()
        {
            SearchInGroups();
            ExpandGroups();
        }

        /// <summary>
        /// A null or whitespace search restores the original allGroups instance. Otherwise matching
        /// items are gathered and regrouped by date into new group objects. These objects have no
        /// expand handler attached, so expanding them does not change expandedGroupNames.
        /// </summary>
        private void SearchInGroups()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                ItemsGroups = allGroups;
            }
            else
            {
                var newItems = new List<IScheduleItemViewModel>();

                foreach (var group in allGroups)
                {
                    newItems.AddRange(group.Where(x => ProgramItemContainsText(x, SearchText)));
                }

                // GroupBy keeps the order of first appearance, so the filtered groups follow the
                // order of allGroups.
                var newGroups = newItems.GroupBy(y => y.OrderDate.Date).ToList();
                var observableNewGroups = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();

                foreach (var group in newGroups)
                {
                    observableNewGroups.Add(new GroupItemViewModel<IScheduleItemViewModel>(group));
                }
                ItemsGroups = observableNewGroups;
            }
        }

        /// <summary>
        /// Matching ignores case under the current culture, so "ann" matches an Actors value
        /// containing "Anne". A null Directors, Actors or Description yields a null int?, and null
        /// &gt;= 0 is false, so that field simply does not match.
        /// </summary>
        private bool ProgramItemContainsText(IScheduleItemViewModel item, string searchText)
        {
            if (item is AbsProgramItemViewModel programItem)
            {
                return programItem.DisplayName.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0
                            || programItem.Directors?.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0
                            || programItem.Actors?.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            else if (item is PublicEventItemViewModel publicEvent)
            {
                return publicEvent.Title.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0
                        || publicEvent.Description?.IndexOf(searchText, System.StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            else
            {
                // Any other item type is logged and left out of the results.
                ErrorLog.Instance.StartAddRecord(Framework.Error.Log.ErrorTypes.ApplicationError, "Unknown program item type: item", false);
                return false;
            }
        }

        /// <summary>
        /// With no search, each remembered name is expanded again on the shown groups. With a
        /// search active, every shown group gets Expand(false).
        /// </summary>
        private void ExpandGroups()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var groupName in expandedGroupNames)
                {
                    foreach (var group in ItemsGroups)
                    {
                        if (group.Name == groupName)
                        {
                            group.Expand(true);
                        }
                    }
                }
            }
            else
            {
                foreach (var group in ItemsGroups)
                {
                    group.Expand(false);
                }
            }
        }

        /// <summary>
        /// Each call restarts the delayed search.
        /// </summary>
        private void StartSearchDelayedAction()
        {
            searchAction.Start();
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Keeps expandedGroupNames free of duplicates: a name is added only if it is missing and
        /// removed only if it is present.
        /// </summary>
        private void GroupItemViewModel_ExpandChanged(object sender, ExpandEventArgs e)
        {
            if (e.Expanded && !expandedGroupNames.Contains(e.Name))
            {
                expandedGroupNames.Add(e.Name);
            }
            else if (!e.Expanded && expandedGroupNames.Contains(e.Name))
            {
                expandedGroupNames.Remove(e.Name);
            }
        }

        #endregion
    }
}
