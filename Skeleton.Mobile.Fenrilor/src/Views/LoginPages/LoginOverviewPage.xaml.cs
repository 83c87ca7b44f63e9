/*
 * Login overview screen that creates its own view model, binds the page to it, and has it load
 * data each time the page appears.
 */
using Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.LoginPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginOverviewPage : FenrilorPage
    {
        private LoginOverviewViewModel viewModel;

        public LoginOverviewPage()
        {
            this.InitializeComponent();
            // The field keeps a typed reference so OnAppearing can call LoadData without casting
            // BindingContext.
            BindingContext = viewModel = new LoginOverviewViewModel();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, including returning to the page.
            await viewModel.LoadData();
        }
    }
}
