/*
 * A read-only wrapper that pairs a public-event category with a colour chosen by the caller and
 * exposes the category's name and item count.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Data.Models.Graphic;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    public class PublicEventFiltersCategoryItemViewModel
    {
        private PublicEventCategory category;
        /// <summary>
        /// Stored as given; this class does no colour lookup of its own.
        /// </summary>
        private System.Drawing.Color color;

        public PublicEventFiltersCategoryItemViewModel(PublicEventCategory category, System.Drawing.Color color)
        {
            this.category = category;
            this.color = color;
        }

        public string DisplayName => category.DisplayName;
	
        public int ItemCount => category.ItemCount;

        public System.Drawing.Color Color => color;
        public PublicEventCategory Category => category;
    }
}
