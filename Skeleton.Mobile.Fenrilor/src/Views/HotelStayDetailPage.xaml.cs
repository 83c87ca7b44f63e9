/*
 * Shows one hotel stay with an editable note. The constructor wraps the stay in a detail view
 * model, hands it and the note editor over through the viewModel and editor fields, and logs an
 * analytics event. When the page loads, the base load finishes first and then the view model loads
 * the note.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HotelStayDetailPage : Abstract.NotedPage
    {
        public HotelStayDetailPage(HotelStay model)
        {
            InitializeComponent();

            var hotelStayViewModel = new HotelStayDetailViewModel(model);
            // The local keeps the concrete type for hotel-specific members such as HotelName and
            // NavigateClick, while the viewModel field is what OnPageLoaded uses.
            viewModel = hotelStayViewModel;

            BindingContext = viewModel;

            Title = hotelStayViewModel.HotelName;

            // This must follow InitializeComponent, which creates the XAML-named NoteEditor.
            editor = NoteEditor;

            if (hotelStayViewModel.ShowNavigation)
            {
                ToolbarItem navigateToolbarItem = new ToolbarItem
                {
                    Text = "VenueDetail_Navigate".LocalizeResx(),
                    IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uf124")
                };
                navigateToolbarItem.Clicked += (sender, e) =>
                {
                    hotelStayViewModel.NavigateClick();
                };

                ToolbarItems.Add(navigateToolbarItem);
            }

            // If no analytics service is registered, the null-conditional call skips logging.
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("DetailPageOpened", new Dictionary<string, string>{
                    { FirebaseAnalyticsParameterName.ModuleType, MenuItemType.HotelStay.ToString() },
                    { FirebaseAnalyticsParameterName.ItemId, model.Id.ToString() },
                });
        }

        public override async Task OnPageLoaded()
        {
            await base.OnPageLoaded();

            await viewModel.LoadNote();
        }
    }
}
