/*
 * Shows a search screen backed by a SearchViewModel it creates itself. While the page is visible,
 * the view model follows login changes. Once the base page-loaded step finishes, the page asks the
 * view model to load its data.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : FenrilorPage
    {
        public SearchPage()
        {
            InitializeComponent();
            // The later `as` casts assume BindingContext remains a SearchViewModel; any other type
            // would make them null and the calls would throw.
            BindingContext = new SearchViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as SearchViewModel).FollowLoginChanges(true);
        }

        protected override void OnDisappearing()
        {
            // Turning following off here pairs with turning it on in OnAppearing, so a hidden page
            // stops reacting to logins.
            base.OnDisappearing();
            (BindingContext as SearchViewModel).FollowLoginChanges(false);
        }

        #region ABSTRACT IMPLEMENTATION

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();

            var viewModel = BindingContext as SearchViewModel;

            // Runs only after the base load step completes.
            await viewModel.LoadData();
        }

        #endregion
    }
}
