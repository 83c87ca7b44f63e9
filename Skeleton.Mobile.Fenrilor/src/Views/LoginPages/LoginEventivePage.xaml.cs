using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views.LoginPages
{
    /// <summary>
    /// LoginEventive page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginEventivePage : Views.Abstract.FenrilorPage
    {
        /// <summary>
        /// Kept as a typed reference to the same object assigned to BindingContext, so the page can
        /// reach the sign-in logic without casting.
        /// </summary>
        private LoginEventiveViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginEventivePage"/> class.
        /// </summary>
        public LoginEventivePage()
        {
            // Must run first: it creates passwordEntry and userNameEntry, which are null until
            // then.
            InitializeComponent();

            // Assigns one new instance to both the field and BindingContext, so the XAML bindings
            // and the field share state.
            this.BindingContext = this.viewModel = new LoginEventiveViewModel();

            // Init UI
            this.passwordEntry.PlaceholderColor =
                this.userNameEntry.PlaceholderColor = ((Color) Application.Current.Resources["SecondaryBackgroundTextColor"])
                    .MultiplyAlpha(0.5);
            
        }

        /// <summary>
        /// The login state is read on every appearance, e.g. after signing in through the
        /// Fenrilor account on a pushed page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await this.viewModel.LoadData();
        }
    }
}
