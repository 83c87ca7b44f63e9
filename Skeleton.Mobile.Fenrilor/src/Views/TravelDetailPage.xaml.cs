/*
 * Shows one travel item by its id: the constructor builds and binds a view model, sets the
 * localized title, assigns NoteEditor to editor and logs an analytics event, and page loading then
 * fills the view model.
 */
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TravelDetailPage : Abstract.NotedPage
    {
        public TravelDetailPage(int travelId)
        {
            InitializeComponent();

            viewModel = new TravelDetailViewModel(travelId);

            BindingContext = viewModel;

            Title = "TravelDetail_Title".LocalizeResx();

            editor = NoteEditor;

            // The event is logged only when an analytics service is registered; otherwise nothing
            // is logged and no error is raised.
            DependencyService.Get<DependencyServices.IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string>
            {
                { FirebaseAnalyticsParameterName.ModuleType, "Travel"},
                { FirebaseAnalyticsParameterName.ItemId, travelId.ToString()}
            });
        }

        public override async Task OnPageLoaded()
        {
            // Awaited in order, so base loading finishes before the travel data loads, and the
            // data finishes before the note loads.
            await base.OnPageLoaded();
            await viewModel.LoadData();
            await viewModel.LoadNote();
        }
    }
}
