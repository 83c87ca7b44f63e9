/*
 * Backs a country picker: it shows the given countries and, when one is selected, passes it to
 * subscribers through CountryChanged and then closes the picker page.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models.Events;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class FilmsFiltersCountryViewModel : CancellationViewModel
    {
        #region Data Properties

        public ObservableCollection<Country> Items
        {
            get; set;
        }

        #endregion

        #region Actions

        public delegate void CountryChangedEventHandler(object sender, CountryChangedEventArgs e);
        public event CountryChangedEventHandler CountryChanged;

        #endregion


        public FilmsFiltersCountryViewModel(List<Country> countries)
        {
            // The list is copied into an observable collection, so later changes to the caller's
            // list do not reach Items.
            Items = new ObservableCollection<Country>(countries);
        }

        public Country SelectedItem
        {
            // Always null, so the picker keeps no selected row; the setter acts only on a non-null
            // value.
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Vyvolame event pro predani hodnoty do parenta
                    CountryChanged?.Invoke(this, new CountryChangedEventArgs(value));

                    //zavreme picker
                    Views.RootPage.RootNavigationPage.PopAsync();

                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }
    }
}
