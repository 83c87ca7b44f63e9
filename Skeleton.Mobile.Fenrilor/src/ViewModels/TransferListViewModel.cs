/*
 * Holds the transfer rows for a list page and can ask every row to reload its note. Setting Items
 * raises a change so the bound list redraws.
 */
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    public class TransferListViewModel : CancellationViewModel
    {
        private List<TransferItemViewModel> items;
        
        public TransferListViewModel(List<TransferItemViewModel> items)
        {
           Items = items;
        }

        /// <summary>
        /// Does nothing when there is no list; otherwise each row starts its own note load and none
        /// of them is awaited.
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

        public List<TransferItemViewModel> Items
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
