using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.ViewModels.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    /// <summary>
    /// An HTML page of the festival (a menu's custom page or a news article), shown from its local
    /// copy.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPage : Abstract.FenrilorPage
    {
        private AbsCustomPageViewModel viewModel;

        public CustomPage(string title, AbsCustomPageViewModel viewModel)
        {
            InitializeComponent();

            Title = title;
            BindingContext = this.viewModel = viewModel;

            WebView.Navigating += WebView_Navigating;
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            await viewModel.LoadData();
        }

        /// <summary>
        /// Addresses the page's block list names are not opened.
        /// </summary>
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (viewModel.CustomPage?.SkipUrlsRegex?.IsMatch(e.Url) == true)
            {
                e.Cancel = true;
            }
        }
    }
}
