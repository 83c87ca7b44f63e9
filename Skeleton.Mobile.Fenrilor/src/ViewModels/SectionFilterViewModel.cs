/*
 * Lists the sections of one filter group and opens a matching list page for the section the user
 * picks. The constructor receives the filter container, the known sections and the group type.
 * Loading pairs each id in the container with the section that has the same id. Selecting an item
 * opens an event list or a film list, depending on the group type.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class SectionFilterViewModel: CancellationViewModel
    {
        private IntFilterContainer container;
        private List<Backend.Models.Section> sections;
        private FilterGroupType groupType;
        private List<SectionFilterItemViewModel> items;

        public SectionFilterViewModel(IntFilterContainer container, List<Backend.Models.Section> sections, FilterGroupType groupType)
        {
            this.container = container;
            this.sections = sections;
            this.groupType = groupType;
        }

        /// <summary>
        /// Items are built even when the base load returns false, and that result is passed back
        /// unchanged.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();
            var items = new List<SectionFilterItemViewModel>();

            // A null or empty container leaves Items as an empty list, not null.
            if (container.Items != null && container.Items.Count > 0)
            {
                foreach (var sectionID in container.Items)
                {
                    // Ids with no matching section are skipped, and the container's order is kept;
                    // for ids 3 and 7 with only section 7 known, one item results.
                    var section = sections.FirstOrDefault(a => a.Id == sectionID.Id);
                    if (section != null)
                        items.Add(new SectionFilterItemViewModel(sectionID, section));
                }
            }

            Items = items;

            return result;
        }

        public List<SectionFilterItemViewModel> Items
        {
            get { return this.items; }
            set
            {
                this.items = value;
                OnPropertyChanged(nameof(this.Items));
            }
        }

        /// <summary>
        /// Read from the container on every access, with no change notice of its own.
        /// </summary>
        public string Title { get { return this.container.DisplayName; } }

        public SectionFilterItemViewModel SelectedItem
        {
            // Always null, so the list keeps no selection.
            get { return null; }
            set
            {
                if (value != null)
                {
                    // Event groups open the public event list, film groups the film list.
                    switch (this.groupType)
                    {
                        case FilterGroupType.Event:
                            // The third argument is "Filter - " followed by the container's
                            // display name.
                            FenrilorPage.SafeGoToPage(new PublicEventListPage(value.DisplayName, value.Ids, "Filter - " + container.DisplayName));
                            break;
                        case FilterGroupType.Film:
                        // Independent streaming groups open the same film list page as film
                        // groups.
                        case FilterGroupType.IndependentSectionStreaming:
                            FenrilorPage.SafeGoToPage(new FilmListPage(value.DisplayName, value.Ids, "Filter - " + container.DisplayName));
                            break;
                        // Any other group type opens nothing, but the change notice below is still
                        // raised.
                        default:
                            break;
                    }

                    // The view then reads SelectedItem again and gets null.
                    OnPropertyChanged(nameof(this.SelectedItem));
                }
            }
        }

        public string Icon { get { return "ic_section.png"; } }
    }
}
