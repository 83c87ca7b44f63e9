/*
 * Builds the app's menu page: it creates a MenuViewModel, binds the page to it and mirrors the
 * header for right-to-left layouts. Tapping the profile area opens ProfilePage through the
 * RootPage shell. Rapid taps on the logo are counted, and five in a row call the view model's
 * EasterEgg.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels;
using System;
using Skeleton.Mobile.Framework.Tools;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : Abstract.FenrilorPage
    {
        MenuViewModel viewModel;
        /// <summary>
        /// Time of the last counted logo tap. Null means no tap sequence is in progress.
        /// </summary>
        DateTime? LastTap;
        byte NumberOfTaps;
        const int NumberOfTapsRequired = 5;
        const int ToleranceInMs = 1000;

        public MenuPage()
        {
            InitializeComponent();

            viewModel = new MenuViewModel();

            this.BindingContext = viewModel;

            if (LayoutDirectionTool.IsRightToLeftDirection() == true)
            {
                HeaderLayout.FlowDirection = FlowDirection.RightToLeft;
            }
        }

        private void Profile_Tapped(object sender, EventArgs e)
        {
            RootPage rootPage = Application.Current.MainPage as RootPage;
            rootPage.GoToPage(new ProfilePage(), null);
            viewModel.MarkItemAsSelected(null);
        }

        public MenuViewModel ViewModel { get => viewModel; }

        private void Logo_Tapped(object sender, EventArgs e)
        {
            // A tap starts a new sequence if none is running or if 1000 ms or more have passed
            // since the previous tap.
            if (LastTap == null || (DateTime.Now-LastTap.Value).TotalMilliseconds >= ToleranceInMs)
            {
                NumberOfTaps = 1;
                LastTap = DateTime.Now;
            }
            else
            {
                // A fast first tap sets the count to 1, and the next three raise it to 4. The
                // fifth tap finds 4, which equals 5 minus 1, so it fires.
                if (NumberOfTaps == NumberOfTapsRequired - 1)
                {
                    ViewModel.EasterEgg();
                    // Both values are reset, so the next tap starts a new count of 1.
                    NumberOfTaps = 0;
                    LastTap = null;
                }
                else
                {
                    NumberOfTaps++;
                    LastTap = DateTime.Now;
                }
            }
        }
    }
}
