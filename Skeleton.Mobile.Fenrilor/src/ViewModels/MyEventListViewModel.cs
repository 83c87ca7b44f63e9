/*
 * Backs a grouped list of the user's events, either upcoming or past, chosen in the constructor.
 * The groups arrive ready-made, and this view model exposes them, picks the empty-state text and
 * hands taps to each item's own detail opening.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class MyEventListViewModel: CancellationViewModel
    {
        private List<GroupItemViewModel<MyEventItemViewModel>> itemsGroups;

        private bool isUpcoming;

        public MyEventListViewModel(List<GroupItemViewModel<MyEventItemViewModel>>  items, bool isUpcoming)
        {
            IsUpcoming = isUpcoming;
            ItemsGroups = items;
            // Only upcoming lists expand their first group, and the null-conditional count skips a
            // null or empty list.
            if (isUpcoming)
            {
                if (ItemsGroups?.Count > 0) ItemsGroups[0].Expand(true);
            }
        }

        public List<GroupItemViewModel<MyEventItemViewModel>> ItemsGroups
        {
            get => this.itemsGroups;
            set
            {
                this.itemsGroups = value; 
                OnPropertyChanged(nameof(this.ItemsGroups));
            }
        }

        public bool IsUpcoming
        {
            get => this.isUpcoming;
            set
            {
                this.isUpcoming = value; 
                OnPropertyChanged(nameof(this.IsUpcoming));
                OnPropertyChanged(nameof(this.IsListEmpty));
                OnPropertyChanged(nameof(this.EmptyText));
            }
        }

        /// <summary>
        /// The getter always returns null, so after a tap opens the item's detail, the notification
        /// makes a bound list read back no selection.
        /// </summary>
        public MyEventItemViewModel SelectedItem {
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

        public string EmptyText => !IsUpcoming ? "MyEventList_EmptyPast".LocalizeResx() : "MyEventList_EmptyUpcoming".LocalizeResx();

        /// <summary>
        /// A null list and a list with zero groups both count as empty.
        /// </summary>
        public bool IsListEmpty => ItemsGroups == null || ItemsGroups.Count == 0;
    }
}
