/*
 * Tabbed filters screen whose tabs come from the filters that a view model loads for one filter
 * group type. CreateLoadingViewModel creates the view model and stores it in a field. GetPages
 * then reads that view model's Filters, Sections and Categories and builds one tab page for each
 * supported filter, with each page bound to its own filter view model. GetPages depends on
 * CreateLoadingViewModel having run first, because only that method sets the field it reads.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltersRootPage : AbsLoadingTabPage, IdPage
    {
        /// <summary>
        /// This is null until CreateLoadingViewModel assigns it.
        /// </summary>
        private FiltersRootViewModel viewModel;
        private FilterGroupType groupType;

        public int? PageId { get; set; }

        public FiltersRootPage(string title, FilterGroupType groupType)
        {
            this.InitializeComponent();

            // Bar colours are taken from application resources on Android only, and other
            // platforms leave them unchanged.
            if (Device.RuntimePlatform == Device.Android)
            {
                this.BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            }

            this.Title = title;
            this.groupType = groupType;
        }

        public override void OnDataLoaded()
        {
        }

        protected override List<Page> GetPages()
        {
            List<Page> list = new List<Page>();

            // A ListInt int filter becomes a section tab, a ListString string filter becomes a
            // category tab, and any other string filter becomes a plain string tab. Int filters of
            // other types and other container kinds get no tab.
            foreach (IFilterContainer filter in viewModel.Filters)
            {
                if (filter is IntFilterContainer)
                {
                    if ((filter as IntFilterContainer).Type == FilterContainerType.ListInt)
                    {
                        SectionFilterViewModel vm = new SectionFilterViewModel(filter as IntFilterContainer, this.viewModel.Sections, this.groupType);
                        SectionFilterPage page = new SectionFilterPage() { BindingContext = vm };
                        list.Add(page);
                    }
                }
                else if (filter is StringFilterContainer)
                {
                    if ((filter as StringFilterContainer).Type == FilterContainerType.ListString)
                    {
                        CategoryFilterViewModel vm = new CategoryFilterViewModel(filter as StringFilterContainer, this.viewModel.Categories, this.groupType);
                        CategoryFilterPage page = new CategoryFilterPage() { BindingContext = vm };
                        list.Add(page);
                    }
                    else
                    {
                        StringFilterViewModel vm = new StringFilterViewModel(filter as StringFilterContainer, this.groupType);
                        StringFilterPage page = new StringFilterPage() { BindingContext = vm };
                        list.Add(page);
                    }
                }
            }

            // If no tab was produced, for example with zero filters, a single placeholder page is
            // used so the tabbed page always has at least one page.
            if (list.Count == 0)
            {
                list.Add(new FiltersEmptyPage());
            }

            return list;
        }

        protected override Framework.Controls.Forms.ViewModels.CancellationViewModel CreateLoadingViewModel()
        {
            // The constructor's group type is passed here and to every filter view model created
            // in GetPages.
            this.viewModel = new FiltersRootViewModel(this.groupType);
            return this.viewModel;
        }
    }
}
