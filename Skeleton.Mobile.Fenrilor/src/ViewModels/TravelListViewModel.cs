/*
 * Holds the travel rows, one row per leg, for a list page and can ask every row to reload its
 * note. Setting Items raises a change so the bound list redraws.
 */
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class TravelListViewModel : CancellationViewModel
    {
        private List<TravelItemViewModel> items;
        
        public TravelListViewModel(List<TravelItemViewModel> items)
        {
           Items = items;
        }

        /// <summary>
        /// A null list is skipped; otherwise each row starts its own note load and none of them is
        /// awaited.
        /// </summary>
        public void RefreshNotes()
        {
            if (Items == null)
            {
                return;
            }
            
            foreach (var i in Items)
            {
                i.StartLoadNote();
            }
        }

        public List<TravelItemViewModel> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }

    }
}
