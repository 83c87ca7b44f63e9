/*
 * Shows one transfer's details: the constructor binds a TransferDetailViewModel, sets the title
 * and logs an analytics event, then page load fetches the note.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransferDetailPage : NotedPage
    {
        public TransferDetailPage(Transfer model)
        {
            InitializeComponent();

            viewModel = new TransferDetailViewModel(model);
            BindingContext = viewModel;
            Title = ((TransferDetailViewModel)viewModel).MeansOfTransport;

            // Points the editor field at this page's XAML NoteEditor control.
            editor = NoteEditor;

            // The null-conditional call skips logging when no analytics service is registered for
            // the platform.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string>
            {
                { FirebaseAnalyticsParameterName.ModuleType, "Transfer" },
                { FirebaseAnalyticsParameterName.ItemId, model.Id.ToString() }
            });
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // Awaited after the base load finishes, so the note is loaded last.
            await viewModel.LoadNote();
        }
    }
}
