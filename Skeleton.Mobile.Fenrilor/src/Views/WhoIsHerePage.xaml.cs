/*
 * Binds the page to its own view model, loads that model's data once the base page-loaded step has
 * finished, and scrolls the list back to its first item whenever the search text changes. The
 * search handler is attached on appearing and removed on disappearing, so it runs only while the
 * page is shown.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WhoIsHerePage : FenrilorPage
    {
        #region Private Fields

        /// <summary>
        /// Created in the constructor and used by both the load step and the search handler.
        /// </summary>
        private WhoIsHereViewModel viewModel;

        #endregion

        #region Constructors

        public WhoIsHerePage()
        {
            InitializeComponent();

            this.viewModel = new WhoIsHereViewModel();
            this.BindingContext = this.viewModel;
        }

        #endregion

        #region Public Methods
        public async override Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // Awaited after the base load, so data loading starts only once the base step
            // completes.
            await viewModel.LoadData();
        }


        #endregion

        #region Event Handlers

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Yields so the count check and scroll run after the text-change event call returns,
            // not inside it.
            await Task.Yield();
            // A null Items list gives a null count, which compares false, so nothing scrolls; an
            // empty list also skips the scroll.
            if (viewModel.Items?.Count > 0)
            {
                this.EmptyLabelListView.ListView?.ScrollTo(viewModel.Items[0], ScrollToPosition.Start, false);
            }
        }

        #endregion

        #region Private Methods

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the attach in OnAppearing, so repeated appearances never stack the
            // handler.
            this.SearchBar.TextChanged -= SearchBar_TextChanged;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.SearchBar.TextChanged += SearchBar_TextChanged;
        }

        #endregion
    }
}
