/*
 * Shows a schedule table bound to its own view model and rebuilds it whenever the view model
 * raises NeedRefresh. The first load calls LoadData and each appearance calls ReloadData.
 * Disappearing stores the scroll offsets, and after each rebuild the handler scrolls back to them,
 * clamped to the new content size.
 */
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Skeleton.Mobile.Fenrilor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyScheduleTablePage
    {
        #region --- Variables ---
        /// <summary>
        /// Created in the constructor, which also subscribes the refresh handler that the finalizer
        /// detaches.
        /// </summary>
        private MyScheduleTableViewModel viewModel;

        // Saved scroll position
        private double savedScrollX, savedScrollY;
        #endregion

        public MyScheduleTablePage()
        {
            // Init component
            this.InitializeComponent();

            // Define view model
            this.viewModel = new MyScheduleTableViewModel();
            this.BindingContext = this.viewModel;
            this.viewModel.NeedRefresh += this.ViewModel_NeedRefresh;
        }

        ~MyScheduleTablePage()
        {
            this.viewModel.NeedRefresh -= this.ViewModel_NeedRefresh;
        }

        #region --- Event methods ---
        public async override Task OnPageLoaded()
        {
            await base.OnPageLoaded();
            await this.viewModel.LoadData();
        }

        /// <summary>
        /// OnAppearing is async void, so the base page does not wait for ReloadData to finish.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await this.viewModel.ReloadData();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // These offsets are read back by ViewModel_NeedRefresh after the next table rebuild.
            this.savedScrollX = this.ScheduleTable.ScrollView.ScrollX;
            this.savedScrollY = this.ScheduleTable.ScrollView.ScrollY;
        }
        #endregion

        #region --- View model event ---
        private async void ViewModel_NeedRefresh(object sender, EventArgs e)
        {
            
            // Upload data
            await Task.Yield();
            ScheduleTableView view = this.ScheduleTable;
            // ToArray passes snapshots of the view model collections, so later changes to them do
            // not reach this generation.
            await view.GenerateSchedule(this.viewModel.XAxisItems.ToArray(), this.viewModel.YAxisItems.ToArray(), 
                this.viewModel.Items.ToArray()); 
            
            // Wait
            await Task.Yield();

            // Focus accroding to save position
            if (this.ScheduleTable.ScrollView.Content != null)
            {
                double contentWidth = this.ScheduleTable.ScrollView.Content.Width,
                    contentHeight = this.ScheduleTable.ScrollView.Content.Height,
                    viewWidth = this.ScheduleTable.ScrollView.Width,
                    viewHeight = this.ScheduleTable.ScrollView.Height;

                // Calculate target scroll pos
                double xToScroll = this.savedScrollX;
                // Clamp so the viewport stays inside the content: saved 900, view 400, content
                // 1000 gives 600; content 300 gives -100, raised to 0.
                if (this.savedScrollX + viewWidth > contentWidth)
                {
                    xToScroll = contentWidth - viewWidth;
                    if (xToScroll < 0)
                    {
                        xToScroll = 0;
                    }
                }

                double yToScroll = this.savedScrollY;
                // Same clamp vertically, so a shorter rebuilt table never leaves the view scrolled
                // past its bottom.
                if (this.savedScrollY + viewHeight > contentHeight)
                {
                    yToScroll = contentHeight - viewHeight;
                    if (yToScroll < 0)
                    {
                        yToScroll = 0;
                    }

                }

                // With either target at 0, a scroll to (1,1) runs first, then the final scroll
                // below; otherwise only one scroll happens.
                if (xToScroll == 0 || yToScroll == 0)
                {
                    // Scroll to topleft first to force a preload
                    await this.ScheduleTable.ScrollView.ScrollToAsync(1, 1, false);
                }

                // Restore saved position
                await this.ScheduleTable.ScrollView.ScrollToAsync(xToScroll, yToScroll, false);
            }
        }
        #endregion
    }
}
