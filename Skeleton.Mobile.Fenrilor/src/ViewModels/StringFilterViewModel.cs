/*
 * Drives a list of string filter values for one filter container, where choosing a value opens a
 * list page filtered by that value. The constructor copies the container's items for binding and
 * keeps the container and group type. Title and Icon come from the container. The SelectedItem
 * setter does the navigation. The group type decides whether a public event list or a film list
 * opens, and the container's display name goes into the page's filter label.
 */
using System;
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class StringFilterViewModel : CancellationViewModel
    {
        private StringFilterContainer container;
        private FilterGroupType groupType;

        /// <summary>
        /// The container must not be null here, because Items is read from it before any null
        /// check.
        /// </summary>
        public StringFilterViewModel(StringFilterContainer container, FilterGroupType groupType)
        {
            Items = container.Items;

            this.container = container;
            this.groupType = groupType;
        }

        public List<StringFilterItem> Items
        {
            get;
            set;
        }

        public string Title
        {
            get
            {
                return container?.DisplayName;
            }
        }

        /// <summary>
        /// Icons are only provided on iOS; every other platform, a null container, and any
        /// container type not listed get an empty string.
        /// </summary>
        public string Icon
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    switch (container?.Type)
                    {
                        case FilterContainerType.Section:
                        case FilterContainerType.IndependentSectionStreaming:
                            return "ic_section.png";
                        case FilterContainerType.Programme:
                            return "ic_flag.png";
                        case FilterContainerType.Category:
                            return "ic_tag.png";
                        case FilterContainerType.Venue:
                            return "ic_venue.png";
                        case FilterContainerType.Country:
                            return "ic_country.png";
                        case FilterContainerType.Genre:
                            return "ic_genre.png";
                        case FilterContainerType.LanguageVersion:
                            return "ic_language.png";
                        case FilterContainerType.Captioning:
                            return "ic_captioning.png";
                        default:
                            return "";
                    }
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// The getter always returns null, so once a value is chosen and the change is raised, the
        /// bound list reads null back and clears its highlight, and the same row can be picked
        /// again.
        /// </summary>
        public StringFilterItem SelectedItem
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Public event groups open the public event list, film groups the film list.
                    switch (groupType)
                    {
                        case FilterGroupType.PublicEvent:
                            // For example, choosing "Lecture" in a container named "Venue" opens
                            // PublicEventListPage("Lecture", its Ids, "Filter - Venue").
                            FenrilorPage.SafeGoToPage(new PublicEventListPage(value.DisplayName, value.Ids, $"Filter - {container.DisplayName}"));
                            break;
                        case FilterGroupType.Film:
                        case FilterGroupType.IndependentSectionStreaming:
                            FenrilorPage.SafeGoToPage(new FilmListPage(value.DisplayName, value.Ids, $"Filter - {container.DisplayName}"));
                            break;
                    }
                    
                    // Raised after navigating for every group type, including the ones that open
                    // no page, so the selection is cleared in all cases.
                    OnPropertyChanged("SelectedItem");
                }
            }
        }
    }
}
