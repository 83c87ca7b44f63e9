/*
 * Shows the film sections as a selectable list. Picking one raises SectionChanged with that
 * section's model and then pops the current page off the root navigation stack.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class FilmsFiltersSectionViewModel : CancellationViewModel
    {
        public ObservableCollection<FilmsFiltersSectionItemViewModel> Items { get; set; }

        public delegate void SectionChangedEventHandler(object sender, SectionChangedEventArgs e);
        public event SectionChangedEventHandler SectionChanged;

        public FilmsFiltersSectionViewModel(List<FilmsFiltersSectionItemViewModel> sections)
        {
            Items = new ObservableCollection<FilmsFiltersSectionItemViewModel>(sections);
        }

        public FilmsFiltersSectionItemViewModel SelectedItem
        {
            // Always null; after OnPropertyChanged the bound view reads this back and its
            // selection is cleared.
            get => null;
            set
            {
                // Null is ignored, so clearing the selection neither raises the event nor
                // navigates.
                if(value != null)
                {
                    // Subscribers are notified before the pop starts, and PopAsync is not awaited.
                    SectionChanged?.Invoke(this, new SectionChangedEventArgs(value.Model));

                    RootNavigationPage.PopAsync();
                    OnPropertyChanged();
                }                
            }
        }
    }
}
