/*
 * Shows public event categories as a selectable list and reports each pick through
 * CategoryChanged. It passes the whole item view model rather than its model, and unlike the
 * section list it does not navigate away.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class PublicEventFiltersCategoryViewModel : CancellationViewModel
    {        
        public ObservableCollection<PublicEventFiltersCategoryItemViewModel> Items { get; set; }

        public delegate void CategoryChangedEventHandler(object sender, CategoryChangedEventArgs e);
        public event CategoryChangedEventHandler CategoryChanged;

        public PublicEventFiltersCategoryViewModel(List<PublicEventFiltersCategoryItemViewModel> categories)
        {
            Items = new ObservableCollection<PublicEventFiltersCategoryItemViewModel>(categories);            
        }

        public PublicEventFiltersCategoryItemViewModel SelectedItem
        {
            // Always null, so after OnPropertyChanged the bound view reads back no selection and
            // the same category can be picked again.
            get => null;
            set
            {
                // Null is ignored, so clearing the selection raises no event.
                if (value != null)
                {                  
                    CategoryChanged?.Invoke(this, new CategoryChangedEventArgs(value));
                    OnPropertyChanged();
                }
            }
        }
    }
}
