/*
 * Loads the filter definitions for one filter group and, depending on which container types appear
 * among them, also fetches the sections and categories a filter page needs to resolve them.
 * Control runs through LoadDataInternal: filters first, then the two optional lookups, each call
 * wrapped in its own ManagerAssistant scope. Sections and Categories are left unset when no filter
 * of that type exists or the filter list is null or empty.
 */
namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Backend.Managers;
    using Backend.Models;
    using Backend.Models.Filters;
    using Framework.Controls.Forms.ViewModels;
    using Tools;

    /// <summary>
    /// The view model for the <see cref="Views.FiltersRootPage"/>.
    /// </summary>
    internal class FiltersRootViewModel : CancellationViewModel
    {
        #region Fields
        /// <summary>
        /// Determines where the filters are used.
        /// </summary>
        private FilterGroupType groupType;
        #endregion Fields

        #region C'Tors
        /// <summary>
        /// Initializes a new instance of the <see cref="FiltersRootViewModel"/> class.
        /// </summary>
        /// <param name="groupType">The <see cref="FilterGroupType"/>.</param>
        public FiltersRootViewModel(FilterGroupType groupType)
        {
            // Kept for the instance's lifetime and passed to GetFilters on every load.
            this.groupType = groupType;
        }
        #endregion C'Tors

        #region Properties
        /// <summary>
        /// The list of filters.
        /// </summary>
        public List<IFilterContainer> Filters { get; private set; }

        /// <summary>
        /// The list of sections.
        /// </summary>
        public List<Section> Sections { get; private set; }

        /// <summary>
        /// The list of categories.
        /// </summary>
        public List<Category> Categories { get; private set; }
        #endregion Properties

        #region Overrides of BaseViewModel

        protected override async Task<bool> LoadDataInternal()
        {
            FilterManager manager = new FilterManager();
            // Each manager call is scoped by a ManagerAssistant bound to this view model, without
            // starting the page-level background indicator.
            using (var assistant = new ManagerAssistant(this, manager, string.Empty, startPageBackgroundWorking: false))
                this.Filters = await manager.GetFilters(this.groupType);

            // A null or empty filter list skips both lookups, so neither sections nor categories
            // are requested.
            if (this.Filters != null && this.Filters.Count > 0)
            {
                // Sections are fetched only when at least one container is of type Section; a list
                // holding only Category containers triggers just the category request.
                if (this.Filters.FirstOrDefault(f => f.Type == FilterContainerType.Section) != null)
                {
                    SectionManager managerSections = new SectionManager();
                    using (var assistant = new ManagerAssistant(this, managerSections, string.Empty, false))
                        this.Sections = await managerSections.GetSections();
                }

                if (this.Filters.FirstOrDefault(f => f.Type == FilterContainerType.Category) != null)
                {
                    CategoryManager managerCategories = new CategoryManager();
                    using (var assistant = new ManagerAssistant(this, managerCategories, string.Empty, false))
                        this.Categories = await managerCategories.GetCategories();
                }
            }

            // Returns true even when the filters came back null, so a failed filter load is not
            // reported as a failure to the caller.
            return true;
        }

        #endregion
    }
}
