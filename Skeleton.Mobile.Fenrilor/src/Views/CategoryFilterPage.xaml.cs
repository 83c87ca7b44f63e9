/*
 * Page whose load step awaits the base page's loading, then awaits LoadData on its binding context
 * when that context is a CancellationViewModel.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryFilterPage : FenrilorPage
    {
        public CategoryFilterPage()
        {
            InitializeComponent();
        }
        
        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            if (BindingContext != null)
            {
                // A null or differently typed binding context fails this type test, so the page
                // loads without fetching data.
                if (BindingContext is CancellationViewModel viewModel)
                {
                    await viewModel.LoadData();
                }
            }
        }
    }
}
