using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// One tab of the filters: the categories of a string filter, each with its colour and the
    /// number of items; choosing one opens the list filtered to those items.
    /// </summary>
    class CategoryFilterViewModel : CancellationViewModel
    {
        private StringFilterContainer container;
        private List<Category> categories;
        private FilterGroupType groupType;
        private List<CategoryFilterItemViewModel> items;

        public CategoryFilterViewModel(StringFilterContainer container, List<Category> categories, FilterGroupType groupType)
        {
            this.container = container;
            this.categories = categories;
            this.groupType = groupType;
        }

        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            // A value with no category of that name still shows, without a colour.
            Items = container.Items?
                .Select(filterItem => new CategoryFilterItemViewModel(filterItem, categories?.FirstOrDefault(a => a.DisplayName == filterItem.DisplayName)))
                .ToList() ?? new List<CategoryFilterItemViewModel>();

            return result;
        }

        public List<CategoryFilterItemViewModel> Items
        {
            get { return this.items; }
            set
            {
                this.items = value;
                OnPropertyChanged(nameof(this.Items));
            }
        }

        public string Title { get { return this.container.DisplayName; } }

        public string Icon { get { return "ic_tag.png"; } }

        /// <summary>
        /// The getter always returns null so the same category can be chosen again. Film filters
        /// (and the streaming section's) open the film list, all others the public event list.
        /// </summary>
        public CategoryFilterItemViewModel SelectedItem
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    if (this.groupType == FilterGroupType.Film || this.groupType == FilterGroupType.IndependentSectionStreaming)
                        FenrilorPage.SafeGoToPage(new FilmListPage(value.DisplayName, value.Ids, "Filter - " + container.DisplayName));
                    else
                        FenrilorPage.SafeGoToPage(new PublicEventListPage(value.DisplayName, value.Ids, "Filter - " + container.DisplayName));

                    OnPropertyChanged(nameof(this.SelectedItem));
                }
            }
        }
    }
}
