/*
 * Event data carrying the country picked from a filter list; the value is fixed at construction.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class CountryChangedEventArgs : EventArgs
    {
        private Country selectedCountry;

        public CountryChangedEventArgs(Country selectedCountry)
        {
            this.selectedCountry = selectedCountry;
        }

        public Country SelectedCountry => selectedCountry;
    }
}
