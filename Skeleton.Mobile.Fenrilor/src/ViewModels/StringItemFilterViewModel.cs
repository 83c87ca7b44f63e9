/*
 * Backs a page that lists string filter entries of one kind and turns a pick into a typed event.
 * Setting SelectedItem checks the runtime type of the entry and raises the matching genre,
 * country, type, tag or venue event. Genre and country picks also pop the root navigation page.
 * The filter type given to the constructor only chooses the localized page title.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Models.Events;
using static Skeleton.Mobile.Fenrilor.Views.RootPage;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class StringItemFilterViewModel : CancellationViewModel
    {
        public ObservableCollection<IStringFilterItem> Items { get; set; }

        public event GenreChangedEventHandler GenreChanged;
        public delegate void GenreChangedEventHandler(object sender, GenreChangedEventArgs e);
        public event CountryChangedEventHandler CountryChanged;
        public delegate void CountryChangedEventHandler(object sender, CountryChangedEventArgs e);
        public event TypeChangedEventHandler TypeChanged;
        public delegate void TypeChangedEventHandler(object sender, TypeChangedEventArgs e);
        public event TagChangedEventHandler TagChanged;
        public delegate void TagChangedEventHandler(object sender, TagChangedEventArgs e);
        public event VenueChangedEventHandler VenueChanged;
        public delegate void VenueChangedEventHandler(object sender, VenueChangedEventArgs e);

        private StringFilterType filterType;

        public StringItemFilterViewModel(IEnumerable<IStringFilterItem> items, StringFilterType filterType)
        {
            // Items is a new collection filled from the given sequence, so later changes to that
            // sequence are not seen.
            Items = new ObservableCollection<IStringFilterItem>(items);
            this.filterType = filterType;
        }

        public IStringFilterItem SelectedItem
        {
            // The getter always returns null, so a bound list never keeps a selection and the same
            // entry can be picked again.
            get => null;
            set
            {
                // Null, and entries of any type not matched below, are ignored with no event and
                // no notification.
                if (value != null)
                {
                    if (value is Genre)
                    {
                        GenreChanged?.Invoke(this, new GenreChangedEventArgs(value as Genre));
                        // PopAsync is not awaited, so the setter returns before the page has left
                        // the stack.
                        RootNavigationPage.PopAsync();
                        OnPropertyChanged();
                        return;
                    }
                    else if (value is Country)
                    {
                        CountryChanged?.Invoke(this, new CountryChangedEventArgs(value as Country));
                        RootNavigationPage.PopAsync();
                        OnPropertyChanged();
                        return;
                    }
                    else if (value is PublicEventType)
                    {
                        // Type, tag and venue picks raise their event but leave the page in place.
                        TypeChanged?.Invoke(this, new TypeChangedEventArgs(value as PublicEventType));
                        OnPropertyChanged();
                        return;
                    }
                    else if (value is PublicEventTag)
                    {
                        TagChanged?.Invoke(this, new TagChangedEventArgs(value as PublicEventTag));
                        OnPropertyChanged();
                        return;
                    }
                    else if (value is VenueFilterItem)
                    {
                        VenueChanged?.Invoke(this, new VenueChangedEventArgs(value as VenueFilterItem));
                        OnPropertyChanged();
                        return;
                    }
                }

            }
        }

        public string PageTitle
        {
            get
            {
                // Each filter type maps to its own resource key; a type not listed gives an empty
                // title.
                switch (filterType)
                {
                    case StringFilterType.Country:
                        return "FilmsFilters_CountryTitle".LocalizeResx();
                    case StringFilterType.Genre:
                        return "FilmsFilters_GenreTitle".LocalizeResx();
                    case StringFilterType.EventType:
                        return "PublicEventFilters_TypeTitle".LocalizeResx();
                    case StringFilterType.EventTag:
                        return "PublicEventFilters_TagTitle".LocalizeResx();
                    case StringFilterType.EventVenue:
                        return "PublicEventDetail_VenueTitle".LocalizeResx();
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
