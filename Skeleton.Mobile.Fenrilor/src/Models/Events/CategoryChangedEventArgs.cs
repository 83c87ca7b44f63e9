/*
 * Event data carrying the category item view model that was picked, so handlers receive its
 * display name, item count and the colour already resolved for it.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class CategoryChangedEventArgs : EventArgs
    {
        private PublicEventFiltersCategoryItemViewModel selectedCategory;

        public CategoryChangedEventArgs(PublicEventFiltersCategoryItemViewModel selectedCategory)
        {
            this.selectedCategory = selectedCategory;
        }

        public PublicEventFiltersCategoryItemViewModel SelectedCategory => selectedCategory;
    }
}
