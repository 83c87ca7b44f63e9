/*
 * Backs a genre picker: it shows the given genres and, when one is selected, passes it to
 * subscribers through GenreChanged and then closes the picker page.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class FilmsFiltersGenreViewModel : CancellationViewModel
    {
        #region Data Properties

        public ObservableCollection<Genre> Items
        {
            get; set;
        }

        #endregion

        #region Actions

        public delegate void GenreChangedEventHandler(object sender, GenreChangedEventArgs e);
        public event GenreChangedEventHandler GenreChanged;

        #endregion


        public FilmsFiltersGenreViewModel(List<Genre> genres)
        {
            // The list is copied into an observable collection, so later changes to the caller's
            // list do not reach Items.
            Items = new ObservableCollection<Genre>(genres);
        }

        public Genre SelectedItem
        {
            // Always null, so the picker keeps no selected row; the setter acts only on a non-null
            // value.
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Vyvolame event pro predani hodnoty do parenta
                    GenreChanged?.Invoke(this, new GenreChangedEventArgs(value));

                    //zavreme picker
                    Views.RootPage.RootNavigationPage.PopAsync();

                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }
    }
}
