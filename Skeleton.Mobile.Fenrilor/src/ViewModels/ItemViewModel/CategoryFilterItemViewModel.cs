using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// One category of a string filter, with the colour of the category of that name.
    /// </summary>
    internal class CategoryFilterItemViewModel
    {
        private StringFilterItem filterItem;
        private Category category;

        public CategoryFilterItemViewModel(StringFilterItem filterItem, Category category)
        {
            this.filterItem = filterItem;
            this.category = category;
        }

        public string DisplayName => this.filterItem.DisplayName;

        /// <summary>
        /// The number of items the category holds.
        /// </summary>
        public int ItemCount => this.filterItem.Ids?.Count ?? 0;

        public List<int> Ids => this.filterItem.Ids;

        /// <summary>
        /// Transparent when the category or its colour is missing.
        /// </summary>
        public Color Color => this.category?.Color == null ?
            Color.Transparent :
            this.category.Color.GetColorFromPortableColor();
    }
}
