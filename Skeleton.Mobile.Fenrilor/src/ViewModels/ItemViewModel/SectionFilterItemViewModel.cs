using System.Collections.Generic;
using Xamarin.Forms;
using Skeleton.Mobile.Framework.Controls.Forms.Extensions;

using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents section filter item view model
    /// </summary>
    internal class SectionFilterItemViewModel
    {
        /// <summary>
        /// The filter item
        /// </summary>
        private IntFilterItem filterItem;

        /// <summary>
        /// The section
        /// </summary>
        private Section section;

        /// <summary>
        /// Initializes a new instance of the <see cref="SectionFilterItemViewModel" /> class.
        /// </summary>
        /// <param name="filterItem">The filter item.</param>
        /// <param name="section">The section.</param>
        public SectionFilterItemViewModel(IntFilterItem filterItem, Section section)
        {
            // Both arguments are dereferenced by the properties without null checks, so neither
            // may be null.
            this.filterItem = filterItem;
            this.section = section;
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName => this.section.DisplayName;

        /// <summary>
        /// Gets the film count.
        /// </summary>
        /// <value>
        /// The film count.
        /// </value>
        public int FilmCount => this.filterItem.ItemCount;

        /// <summary>
        /// Gets the ids.
        /// </summary>
        /// <value>
        /// The ids.
        /// </value>
        public List<int> Ids => this.filterItem.Ids;

        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public Color Color => this.section.Color == null ?
            Color.Transparent :
            this.section.Color.GetColorFromPortableColor();
    }
}
