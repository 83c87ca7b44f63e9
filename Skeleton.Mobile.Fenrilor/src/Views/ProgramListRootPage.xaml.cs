/*
 * Builds a two-tab program list, upcoming and past, whose tabs each wrap a child view model of one
 * ProgramListRootViewModel that the page creates as its loading view model. The toolbar has a
 * favorites toggle and a table button. The toggle flips the view model's filter flag, logs an
 * analytics event when the filter is switched on, and reloads the items under a loading animation.
 * The table button logs an event and opens ProgramTablePage. The viewModel field is set only in
 * CreateLoadingViewModel, so GetPages and the favorites handler depend on that call having run
 * first.
 */
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramListRootPage : AbsLoadingTabPage, IdPage
    {
        private ProgramListRootViewModel viewModel;
        private ToolbarItem favoriteIcon;

        public int? PageId { get; set; }

        public ProgramListRootPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
            {
                this.BarBackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                this.BarTextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
            }

            InitToolbarItems();
        }

        private void InitToolbarItems()
        {
            // Kept in a field so ChangeFavoriteIcon can swap its image later; the table icon stays
            // local because its image never changes.
            favoriteIcon = new ToolbarItem();
            favoriteIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeRegularIcon("\uF005");
            favoriteIcon.Clicked += FavoriteIcon_Clicked;
            favoriteIcon.Text = StringExtensions.LocalizeResx("Filter_Favorites");
            ToolbarItems.Add(favoriteIcon);

            var tableIcon = new ToolbarItem();
            tableIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uF0CE");
            tableIcon.Clicked += (sender, e) =>
            {
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("FestivalProgram_TableViewClicked");
                FenrilorPage.SafeGoToPage(new ProgramTablePage());
            };
            tableIcon.Text = StringExtensions.LocalizeResx("FilmList_Table");
            ToolbarItems.Add(tableIcon);
        }

        private async void FavoriteIcon_Clicked(object sender, EventArgs eventArgs)
        {
            // Runs before the flag flips, so it picks the image for the new state: if
            // IsFavoriteActive is false and about to become true, the solid variant is chosen.
            ChangeFavoriteIcon();
            viewModel.IsFavoriteActive = !viewModel.IsFavoriteActive;

            // Reads the already toggled flag, so the event is logged only when favorites are
            // switched on, not off.
            if (viewModel.IsFavoriteActive)
            {
                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("FestivalProgram_FavoritesApplied");
            }

            // The animation covers both the 200 ms pause and the reload, and it stops only after
            // ReloadItems completes.
            StartLoadingAnimation();
            await Task.Delay(200);

            await viewModel.ReloadItems();
            StopLoadingAnimation();
        }

        private void ChangeFavoriteIcon()
        {
            if (viewModel.IsFavoriteActive)
            {
                favoriteIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeRegularIcon("\uF005");
            }
            else
            {
                favoriteIcon.IconImageSource = ToolbarFontImageSourceFactory.GetAwesomeSolidIcon("\uF005");
            }
        }

        public override void OnDataLoaded()
        {
        }

        protected override List<Page> GetPages()
        {
            var result = new List<Page>();

            var upcoming = new ProgramListPage(viewModel.UpcomingListViewModel, StringExtensions.LocalizeResx("ProgramList_UpcomingTitle"));
            var past = new ProgramListPage(viewModel.PastListViewModel, StringExtensions.LocalizeResx("ProgramList_PastTitle"));

            // The tab image files are assigned only on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                upcoming.IconImageSource = "ic_upcoming.png";
                past.IconImageSource = "ic_past.png";
            }

            // The order of the adds sets the tab order, with upcoming first.
            result.Add(upcoming);
            result.Add(past);

            return result;
        }

        protected override CancellationViewModel CreateLoadingViewModel()
        {
            // Stores the same instance returned to the base class, so the tabs and the favorites
            // handler share its state.
            this.viewModel = new ProgramListRootViewModel();
            return this.viewModel;
        }
    }
}
