using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// The signed-in guest's invitation letter.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvitationPage : Abstract.FenrilorPage
    {
        private InvitationViewModel viewModel;

        public InvitationPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new InvitationViewModel();
            viewModel.HtmlTextChanged += ViewModel_HtmlTextChanged;
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            await viewModel.LoadData();
        }

        /// <summary>
        /// The web view is given the new letter as a whole page.
        /// </summary>
        private void ViewModel_HtmlTextChanged(object sender, EventArgs e)
        {
            WebView.Source = new HtmlWebViewSource { Html = viewModel.HtmlText };
        }
    }
}
