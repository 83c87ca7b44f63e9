/*
 * Loads the data for the public event filter screen. Categories, types, tags and venues are
 * fetched one after another from a single EventManager, and each call is awaited inside its own
 * ManagerAssistant scope. Each category is paired with a color looked up by its display name and
 * wrapped in an item view model. The four results are published through properties with private
 * setters. The loading indicator stays on for the whole sequence, and the method returns true only
 * when all four lists are present.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models.Events;
using System.Windows;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class PublicEventFiltersRootViewModel : CancellationViewModel
    {
        protected override async Task<bool> LoadDataInternal()
        {
            List<PublicEventCategory> categories = null;
            List<PublicEventType> types = null;
            List<PublicEventTag> tags = null;
            List<VenueFilterItem> venues = null;
            // Starts empty, so Categories is never null even if the category fetch returns null.
            List<PublicEventFiltersCategoryItemViewModel> categoryItemViewModels = new List<PublicEventFiltersCategoryItemViewModel>();
            EventManager eventManager = new EventManager();

            SetBackgroundWorking(true, "Filter_Loading".LocalizeResx());

            using (ManagerAssistant assistant = new ManagerAssistant(this, eventManager, string.Empty))
            {
                categories = await eventManager.GetPublicEventCategories();
            }
                        
            using (ManagerAssistant assistant = new ManagerAssistant(this, eventManager, string.Empty))
            {
                types = await eventManager.GetPublicEventTypes();
            }                        

            using (ManagerAssistant assistant = new ManagerAssistant(this, eventManager, string.Empty))
            {
                tags = await eventManager.GetPublicEventTags();
            }                        

            using (ManagerAssistant assistant = new ManagerAssistant(this, eventManager, string.Empty))
            {
                venues = await eventManager.GetPublicEventVenues();
            }                        

            if (categories != null)
            {
                foreach (PublicEventCategory category in categories)
                {                    
                    // Colors are awaited one category at a time. Categories that share a display
                    // name use the same lookup key.
                    categoryItemViewModels.Add(new PublicEventFiltersCategoryItemViewModel(category, await FilterColorFactory.GetCategoryColor(category.DisplayName)));
                }
            }            

            Categories = categoryItemViewModels;
            Types = types;
            Tags = tags;
            Venues = venues;

            SetBackgroundWorking(false, "");

            // Categories is always a list, so only a null types, tags or venues result makes this
            // false.
            return Categories != null && Types != null && Tags != null && Venues != null;
        }

        public List<PublicEventFiltersCategoryItemViewModel> Categories { get; private set; }

        public List<PublicEventType> Types { get; private set; }

        public List<PublicEventTag> Tags { get; private set; }

        public List<VenueFilterItem> Venues { get; private set; }
    }
}
