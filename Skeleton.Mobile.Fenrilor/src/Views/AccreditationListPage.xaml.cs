/*
 * Shows a list of accreditations in a collection view, binding the page to a view model created in
 * the constructor and asking that view model to load its data once the page reports it has loaded.
 */
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccreditationListPage : Abstract.FenrilorPage
    {
        private AccreditationListViewModel viewModel;

        public AccreditationListPage()
        {
            InitializeComponent();

            // Each badge is drawn by the template of AccreditationItemTemplate.
            CollectionView.ItemTemplate = new DataTemplate(new AccreditationItemTemplate().LoadDataTemplate);

            // The field and the binding context share one instance, so the data loaded in
            // OnPageLoaded reaches the bound view.
            BindingContext = viewModel = new AccreditationListViewModel();
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // Runs after the base page's load work has completed.
            await viewModel.LoadData();
        }
    }
}
