/*
 * Settings screen that binds a new view model, slides the parallax body below the header once the
 * header is sized, and loads data on page load.
 */
using Skeleton.Mobile.Fenrilor.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : Abstract.FenrilorPage
    {
        SettingsViewModel viewModel;
        bool animationDone;
        double headerHeight;

        public SettingsPage()
        {
            headerHeight = 75;

            InitializeComponent();

            HeaderGrid.HeightRequest = headerHeight;

            viewModel = new SettingsViewModel();
            BindingContext = viewModel;

            HeaderGrid.SizeChanged += HeaderGrid_SizeChanged;
        }

        private async void HeaderGrid_SizeChanged(object sender, System.EventArgs e)
        {
            if (!animationDone)
            {
                await Task.Delay(100);

                // Animates BodyMarginTop from 0 to headerHeight (75) over 1000 ms at 16 ms per
                // frame; the flag limits this to the first SizeChanged.
                var animation = new Animation(d => MainParallax.BodyMarginTop = d, 0, headerHeight, Easing.CubicInOut);
                animation.Commit(this, "MarginAnimation", 16, 1000);

                animationDone = true;
            }
        }

        public override async Task OnPageLoaded()
        {
            // A null PageId becomes 0; the id is set before LoadData runs.
            viewModel.AttachedPageId = PageId ?? 0;

            await base.OnPageLoaded();

            await viewModel.LoadData();
        }
    }
}
