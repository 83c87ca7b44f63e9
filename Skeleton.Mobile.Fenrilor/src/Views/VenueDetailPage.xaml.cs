/*
 * Shows one venue's details: the constructor builds and binds a view model from the venue, adds a
 * navigate toolbar button when the view model allows it, mirrors the header for right-to-left
 * layouts and logs an analytics event. OnPageLoaded starts the data load and keeps its task, which
 * OnAppearing awaits before refreshing icons.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class VenueDetailPage : FenrilorPage
{
    private VenueDetailViewModel viewModel;
    /// <summary>
    /// Set by OnPageLoaded and awaited by OnAppearing, so icons refresh only after the load
    /// finishes.
    /// </summary>
    private System.Threading.Tasks.Task<bool> loadingTask;

    public VenueDetailPage(Venue model)
    {
        InitializeComponent();

        this.viewModel = new VenueDetailViewModel(model);
        Title = model.DisplayName;
        BindingContext = this.viewModel;
        // The button is added only if ShowNavigation is true at construction; its click defers to
        // the view model.
        if (this.viewModel.ShowNavigation)
        {
            var navigationItem = new ToolbarItem
            {
                Text = "VenueDetail_Navigate".LocalizeResx(),
                IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uf124")
            };
            navigationItem.Clicked += (sender, e) =>
            {
                this.viewModel.NavigateClick();
            };
            ToolbarItems.Add(navigationItem);
        }

        var isRightToLeft = LayoutDirectionTool.IsRightToLeftDirection();
        // A null direction counts as left-to-right, so the header keeps its default flow.
        if (isRightToLeft != null && (bool)isRightToLeft)
        {
            HeaderLayout.FlowDirection = FlowDirection.RightToLeft;
        }

        // The null-conditional call skips logging when no analytics service is registered.
        DependencyService.Get<IFirebaseAnalyticsService>()
            ?.LogEvent("DetailPageOpened", new Dictionary<string, string>
            {
                [FirebaseAnalyticsParameterName.ModuleType] = MenuItemType.Venues.ToString(),
                [FirebaseAnalyticsParameterName.ItemId] = model.Id.ToString()
            });
    }

    public override async Task OnPageLoaded()
    {
        await base.OnPageLoaded();
        this.loadingTask = this.viewModel.LoadData();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await this.loadingTask;
            
        this.viewModel.RefreshIcons();
    }
}
