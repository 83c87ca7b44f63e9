/*
 * Holds one list of date-grouped event items for either the upcoming or the past tab and handles
 * taps on its items. The tab kind picks the empty-list text. For an upcoming list, the constructor
 * expands the first group, which under date grouping is the first date in the list.
 */
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class EventListViewModel : CancellationViewModel
    {

        private List<GroupItemViewModel<EventItemViewModel>> itemsGroups;

        private bool isUpcoming;

        public EventListViewModel(List<GroupItemViewModel<EventItemViewModel>> items, bool isUpcoming)
        {
            this.IsUpcoming = isUpcoming;

            this.ItemsGroups = items;

            if (isUpcoming)
            {
                // A null list gives a null count, which compares as false, so null and empty lists
                // both skip the expand.
                if (this.ItemsGroups?.Count > 0)
                {
                    this.ItemsGroups[0].Expand();
                }
            }
        }

        public List<GroupItemViewModel<EventItemViewModel>> ItemsGroups
        {
            get { return itemsGroups; }
            set
            {
                itemsGroups = value;
                OnPropertyChanged(nameof(ItemsGroups));
            }
        }

        public bool IsUpcoming
        {
            get { return isUpcoming; }
            set
            {
                isUpcoming = value;
                OnPropertyChanged(nameof(IsUpcoming));
                OnPropertyChanged(nameof(EmptyText));
            }
        }

        public EventItemViewModel SelectedItem
        {
            // Always reads as null, so after the setter raises the change a bound list shows no
            // selected row and the same item can be tapped again.
            get { return null; }
            set
            {
                if (value != null)
                {
                    value.OpenDetail();

                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public string EmptyText
        {
            get 
            {
                return IsUpcoming ? "EventList_EmptyUpcoming".LocalizeResx() : "EventList_EmptyPast".LocalizeResx();
            }
        }
    }
}
