/*
 * A view model for a list of schedule groups that shows either upcoming or past items. It
 * remembers which groups are open by name, using the groups' GroupExpandChanged events, so that
 * when ChangeData swaps in a new list the same groups open again. When the list is empty it shows
 * an empty-state text and two navigation tiles, both taken from a MyScheduleEmptyViewConfig. The
 * tile commands switch the app's RootPage to another menu page. Selecting an item opens its
 * detail, and no selection is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Error;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{

    /// <summary>
    /// ViewModel for MyScheduleList
    /// </summary>
    internal class MyScheduleListViewModel : CancellationViewModel
    {
        //if we need to maintain collapsed/expanded state after data update we can use this list :)
        List<string> expandedGroupNames = new List<string>();

        /// <summary>
        /// Holds the current groups. ChangeData replaces the whole list through ItemsGroups, so the
        /// change notifications for it and the two empty flags fire together.
        /// </summary>
        private List<GroupItemViewModel<IScheduleItemViewModel>> itemsGroups;

        private bool isUpcoming;

        /// <summary>
        /// The eight tile fields below are set only by SetEmptyViewPropertiesFromConfig, which runs
        /// once in the constructor and again on each ChangeData.
        /// </summary>
        private bool isFestivalProgramTileVisible;
        private string festivalProgramMenuItemFontFamily;
        private string festivalProgramMenuItemIcon;
        private string festivalProgramMenuItemTitle;

        private bool isPublicEventsTileVisible;
        private string publicEventsMenuItemFontFamily;
        private string publicEventsMenuItemIcon;
        private string publicEventsMenuItemTitle;

        /// <summary>
        /// The isUpcoming flag picks the empty text and which empty flag can become true. For
        /// upcoming lists it also opens the first group.
        /// </summary>
        public MyScheduleListViewModel(List<GroupItemViewModel<IScheduleItemViewModel>> items,
            MyScheduleEmptyViewConfig config, bool isUpcoming)
        {
            IsUpcoming = isUpcoming;

            ItemsGroups = items;

            SetEmptyViewPropertiesFromConfig(config);

            // Handlers are attached before the first group is expanded below, so the tracking
            // handler is already in place for that expansion.
            foreach (GroupItemViewModel<IScheduleItemViewModel> item in ItemsGroups)
            {
                item.GroupExpandChanged +=
                    GroupItemViewModel_ExpandChanged;
            }

            if (isUpcoming)
            {
                //the first group is expanded if we have upcoming items
                if (ItemsGroups?.Count > 0)
                {
                    // Expand is called only when at least one group exists, so an empty upcoming
                    // list skips it without indexing past the end.
                    ItemsGroups[0].Expand(true);
                }
            }

            GoToPublicEvetsCommand = new Command(GoToPublicEvetsCommand_Execute);
            GoToFestivalProgramCommand = new Command(GoToFestivalProgramCommand_Execute);
        }

        /// <summary>
        /// Replaces the groups but keeps expandedGroupNames from earlier expand events, so groups
        /// whose names match are reopened in the new data.
        /// </summary>
        internal void ChangeData(
            List<GroupItemViewModel<IScheduleItemViewModel>> newData,
            MyScheduleEmptyViewConfig config)
        {
            ItemsGroups = newData;

            foreach (GroupItemViewModel<IScheduleItemViewModel> item in ItemsGroups)
            {
                // Each new group has animation turned off before ExpandGroups reopens it. The
                // expand-state handler is also attached to every new group, so later toggles keep
                // updating the name list.
                item.ExpandAnimated = false;
                item.GroupExpandChanged += GroupItemViewModel_ExpandChanged;
            }


            //set expanded groups on last expanded
            ExpandGroups();

            //reset the config
            SetEmptyViewPropertiesFromConfig(config);
        }

        /// <summary>
        /// Copies every tile setting from the config through the property setters, so each value
        /// raises its own change notification.
        /// </summary>
        private void SetEmptyViewPropertiesFromConfig(MyScheduleEmptyViewConfig config)
        {
            IsFestivalProgramTileVisible = config.IsFestivalProgramTileVisible;
            FestivalProgramMenuItemFontFamily = config.FestivalProgramMenuItemFontFamily;
            FestivalProgramMenuItemIcon = config.FestivalProgramMenuItemIcon;
            FestivalProgramMenuItemTitle = config.FestivalProgramMenuItemTitle;

            IsPublicEventsTileVisible = config.IsPublicEventsTileVisible;
            PublicEventsMenuItemFontFamily = config.PublicEventsMenuItemFontFamily;
            PublicEventsMenuItemIcon = config.PublicEventsMenuItemIcon;
            PublicEventsMenuItemTitle = config.PublicEventsMenuItemTitle;
        }

        /// <summary>
        /// expand the groups with names from the expandedGroupNamesList
        /// </summary>
        private void ExpandGroups()
        {
            // Matching is by name only, and every group with a given name is expanded. For
            // example, if the names are "Mon" and "Wed" and the new groups are Mon, Tue, Wed, then
            // Mon and Wed are expanded and Tue is left as it is.
            foreach (string name in expandedGroupNames)
            {
                foreach (GroupItemViewModel<IScheduleItemViewModel> group in ItemsGroups)
                {
                    if (group.Name == name)
                    {
                        group.Expand(true);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps expandedGroupNames free of duplicates. Expanding "Mon" twice stores it once, and
        /// collapsing "Mon" removes it, so the list always matches the last reported state of each
        /// name.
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

        public System.Windows.Input.ICommand GoToFestivalProgramCommand { get; set; }

        /// <summary>
        /// Gets the app's main page as RootPage and asks it to show the festival program menu page.
        /// </summary>
        private void GoToFestivalProgramCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.FestivalProgram);
        }

        public System.Windows.Input.ICommand GoToPublicEvetsCommand { get; set; }

        /// <summary>
        /// Same as the festival command, but opens the open-events menu page.
        /// </summary>
        private void GoToPublicEvetsCommand_Execute(object obj)
        {
            (Application.Current.MainPage as RootPage).GoToPage(MenuItemType.OpenEvents);
        }

        /// <summary>
        /// Get or set the Groups of ScheduleListItems
        /// </summary>
        public List<GroupItemViewModel<IScheduleItemViewModel>> ItemsGroups
        {
            get => itemsGroups;
            set
            {
                itemsGroups = value;
                // IsUpcomingEmpty and IsPastEmpty are computed from ItemsGroups, so the setter
                // also raises notifications for them.
                OnPropertyChanged(nameof(ItemsGroups));
                OnPropertyChanged(nameof(IsUpcomingEmpty));
                OnPropertyChanged(nameof(IsPastEmpty));
            }
        }

        public bool IsUpcoming
        {
            get => isUpcoming;
            set
            {
                // EmptyText is computed from IsUpcoming, so the setter also raises a notification
                // for it.
                isUpcoming = value;
                OnPropertyChanged(nameof(IsUpcoming));
                OnPropertyChanged(nameof(EmptyText));
            }
        }

        /// <summary>
        /// Get or set the selected schedule item
        /// </summary>
        public IScheduleItemViewModel SelectedItem
        {
            get
            {
                // Always returns null. Bindings reading the selection therefore never see an item
                // stay selected.
                return null;
            }
            set //IMPORTANT: We don't set this but directly call the method of the selected item - there it is decided what to do
            {
                if (value != null)
                {
                    value.OpenDetail();

                    // The notification makes bindings read the getter again and get null back, so
                    // the same item can be chosen again and open its detail once more.
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public string EmptyText
        {
            get
            {
                // Each branch returns a different localized resource key: MyScheduleList_EmptyPast
                // for past lists and MyScheduleList_EmptyUpcoming for upcoming ones.
                if(!IsUpcoming)
                {
                    return StringExtensions.LocalizeResx("MyScheduleList_EmptyPast");
                }
                else
                {
                    return StringExtensions.LocalizeResx("MyScheduleList_EmptyUpcoming");
                }
            }
        }

        public bool IsUpcomingEmpty
        {
            // True only for upcoming lists with no groups. For example, IsUpcoming true with a
            // null or zero-count list gives true, while the same list with IsUpcoming false gives
            // false here and true for IsPastEmpty.
            get => IsUpcoming && (ItemsGroups == null || ItemsGroups.Count == 0);
        }

        public bool IsPastEmpty
        {
            // The mirror of IsUpcomingEmpty. At most one of the two flags is true at any time.
            get => !IsUpcoming && (ItemsGroups == null || ItemsGroups.Count == 0);
        }
        /// <summary>
        /// Tile visibility comes only from the config passed to the constructor or to ChangeData,
        /// not from the item count.
        /// </summary>
        public bool IsFestivalProgramTileVisible
        {
            get => isFestivalProgramTileVisible;
            set
            {
                isFestivalProgramTileVisible = value;
                OnPropertyChanged(nameof(IsFestivalProgramTileVisible));
            }
        }

        public string FestivalProgramMenuItemFontFamily
        {
            get => festivalProgramMenuItemFontFamily;
            set
            {
                festivalProgramMenuItemFontFamily = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemFontFamily));
            }
        }

        public string FestivalProgramMenuItemIcon
        {
            get => festivalProgramMenuItemIcon;
            set
            {
                festivalProgramMenuItemIcon = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemIcon));
            }
        }

        public string FestivalProgramMenuItemTitle
        {
            get => festivalProgramMenuItemTitle;
            set
            {
                festivalProgramMenuItemTitle = value;
                OnPropertyChanged(nameof(FestivalProgramMenuItemTitle));
            }
        }

        public bool IsPublicEventsTileVisible
        {
            get => isPublicEventsTileVisible;
            set
            {
                isPublicEventsTileVisible = value;
                OnPropertyChanged(nameof(IsPublicEventsTileVisible));
            }
        }

        public string PublicEventsMenuItemFontFamily
        {
            get => publicEventsMenuItemFontFamily;
            set
            {
                publicEventsMenuItemFontFamily = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemFontFamily));
            }
        }

        public string PublicEventsMenuItemIcon
        {
            get => publicEventsMenuItemIcon;
            set
            {
                publicEventsMenuItemIcon = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemIcon));
            }
        }

        public string PublicEventsMenuItemTitle
        {
            get => publicEventsMenuItemTitle;
            set
            {
                publicEventsMenuItemTitle = value;
                OnPropertyChanged(nameof(PublicEventsMenuItemTitle));
            }
        }
    }
}
