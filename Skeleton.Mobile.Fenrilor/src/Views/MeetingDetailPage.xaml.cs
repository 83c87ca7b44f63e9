/*
 * Shows one meeting. The constructor wraps the meeting in a view model, binds it, sets a localized
 * title, passes the note editor control to the inherited editor field and logs an analytics event.
 * When the page loads, the base loading finishes before the view model loads the note.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Inputs;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingDetailPage : NotedPage
    {
        public MeetingDetailPage(Meeting model)
        {
            this.InitializeComponent();
            this.viewModel = new MeetingDetailViewModel(model);
            this.BindingContext = this.viewModel;
            this.Title = "MeetingDetail_Title".LocalizeResx();
            this.editor = this.NoteEditor;

            // If no analytics service is registered, the null-conditional call skips logging and
            // the page still opens.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string>
            {
                { FirebaseAnalyticsParameterName.ModuleType, "Meeting" },
                { FirebaseAnalyticsParameterName.ItemId, model.Id.ToString() }
            });
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            // This runs only after the base page load has completed.
            await viewModel.LoadNote();
        }
    }
}
