/*
 * Shows a program list bound to the supplied view model and forces a full data refresh each time
 * the page appears. While visible, it listens for search text changes and for
 * "MyScheduleStatusChanged" messages, which trigger a refresh with default arguments. Both
 * listeners are attached in OnAppearing and removed in OnDisappearing, so the two methods must
 * stay paired.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.DataTemplateSelectors;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramListPage : Abstract.FenrilorPage
    {
        private ProgramListViewModel viewModel;
        private long searchTimeStamp;

        public ProgramListPage(ProgramListViewModel viewModel, string title)
        {
            InitializeComponent();

            this.viewModel = viewModel;
            BindingContext = viewModel;

            Title = title;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await viewModel.RefreshData(forceRefresh: true);

            SearchBar.TextChanged += SearchBar_TextChanged;

            MessagingCenter.Subscribe<IScheduleItemViewModel>(this, "MyScheduleStatusChanged", async (sender) => {
                await viewModel.RefreshData();
            });
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            await Task.Yield();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Debounce: each keystroke stamps searchTimeStamp, and only the handler whose
                // stamp is still the latest after 500 ms scrolls. For example, three letters typed
                // 200 ms apart scroll once, 500 ms after the last.
                var localTimeStamp = searchTimeStamp = DateTime.Now.Ticks;
                await Task.Delay(500);
                if (localTimeStamp == searchTimeStamp)
                {
                    // A null ItemsGroups makes this comparison false, so nothing scrolls.
                    if (viewModel.ItemsGroups?.Count > 0)
                    {
                        await RootScrollView.ScrollToAsync(0, 0, false);
                    }
                }
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            SearchBar.TextChanged -= SearchBar_TextChanged;

            MessagingCenter.Unsubscribe<IScheduleItemViewModel>(this, "MyScheduleStatusChanged");
        }
    }
}
