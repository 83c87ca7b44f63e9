/*
 * Page code-behind that, after the base page-load work finishes, asks its binding context to load
 * data when that context is a CancellationViewModel.
 */
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionFilterPage : FenrilorPage
    {
        public SectionFilterPage() : base()
        {
            InitializeComponent();
        }

        public async override Task OnPageLoaded()
        {
            // Awaited first so the base page's load steps complete before any view-model data is
            // fetched.
            await base.OnPageLoaded();
            
            // Any other binding context, including null, is left alone and nothing is loaded.
            if(BindingContext != null && BindingContext is Framework.Controls.Forms.ViewModels.CancellationViewModel)
            {
                await (BindingContext as Framework.Controls.Forms.ViewModels.CancellationViewModel).LoadData();
            }
        }
    }
}
