using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.DependencyServices;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsListPage : Abstract.FenrilorPage
    {
        public const int NewsDetailNavigation = 0;

        NewsListViewModel viewModel;

        public NewsListPage() : this(null)
        {
        }

        public NewsListPage(NavigationBundle bundle = null)
        {
            InitializeComponent();

            // The detail id is used only when the bundle's Type is NewsDetailNavigation and
            // "detailId" holds a boxed int; a null bundle, missing key or other value type gives a
            // list with no detail.
            if (bundle != null && bundle.Data != null && bundle.Type == NewsDetailNavigation && bundle.Data.ContainsKey("detailId") && bundle.Data["detailId"] is int)
                viewModel = new NewsListViewModel((int)bundle.Data["detailId"]);
            else viewModel = new NewsListViewModel(null);

            BindingContext = viewModel;
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            await viewModel.LoadData();

            // Runs only after LoadData completes; if loading throws, the badge stays as it was.
            DependencyService.Get<IBadgeTools>().SetBadgeCount(0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing so that repeated appearances never
            // attach the handler twice.
            SearchBar.TextChanged += SearchBar_TextChanged;
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // NOTE: A bit of a hack but we need a small delay before we scroll to the first item, else we get a System.ArgumentOutOfRangeException.
            await Task.Yield();
            // Scroll to the first result we have so we don't have to keep scrolling down to see it.
            if (viewModel.FilteredItems?.Count > 0)
                NewsCollectionView.ScrollTo(viewModel.FilteredItems[0], null, ScrollToPosition.Start, false);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            SearchBar.TextChanged -= SearchBar_TextChanged;
        }

        // When navigating here call this to create the relevant bundle to pass through nav service to make things a little neater
        public static Dictionary<string, object> GetBundleData(int detailId)
        {
            // The key and int type must match what the constructor checks, or the id is ignored.
            return new Dictionary<string, object> { { "detailId", detailId } };
        }
    }
}
