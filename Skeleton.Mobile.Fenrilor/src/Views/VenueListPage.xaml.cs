/*
 * Shows a venue list bound to its own view model, which the constructor creates; venue data is
 * fetched only when the page reports it has loaded, after the base page's load step.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VenueListPage : FenrilorPage
    {
        /// <summary>
        /// Created once per page and used as its binding context.
        /// </summary>
        private VenueListViewModel viewModel;
        /// <inheritdoc />
        public VenueListPage()
        {
            InitializeComponent();
            viewModel = new VenueListViewModel();
            BindingContext = viewModel;
            Title = "VenueList_Title".LocalizeResx();
        }

        /// <inheritdoc />
        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // Awaited after the base call, so the base load finishes first.
            await this.viewModel.LoadData();
        }
    }
}
