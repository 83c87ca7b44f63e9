using System;
using Skeleton.Mobile.Fenrilor.Views.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication;
using Skeleton.Mobile.Framework.Device;
using Xamarin.Forms;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.Views.Abstract
{
    /// <summary>
    /// Base for app pages: applies the themed background and ties a CancellationViewModel's work to
    /// the page being visible.
    /// </summary>
    public class FenrilorPage : BackgroundWorkingPage, IdPage
    {
        protected bool newPageClicked;
        public int? PageId { get; set; }
        public FenrilorPage()
        {
            newPageClicked = false;
            BackgroundColor = (Color)Application.Current.Resources["PrimaryBackgroundColor"];
        }

        /// <summary>
        /// This allows the base pages to cancel ongoing operations in their viewmodel (if its a CancelationViewModel),
        /// when the page is no longer needed.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only a CancellationViewModel is cancelled; any other binding context keeps running
            // after the page leaves.
            if (BindingContext is CancellationViewModel)
            {
                (BindingContext as CancellationViewModel).Cancel();
            }
        }
        /// <summary>
        /// This allows the base pages to resume canceled operations, when the page is preset again.
        /// For example if the user enters the page but leaves it before it is fully loaded cancels the loading operation.
        /// This method checks if there are aby canceled operations, and resumes them.
        /// </summary>
        protected async override void OnAppearing()
        {
            // Async void, so callers never wait for resumed operations; exceptions from the
            // refresh are not observed by the caller.
            base.OnAppearing();
            if (BindingContext is CancellationViewModel)
            {
                await (BindingContext as CancellationViewModel).CheckAndRefreshCanceledOperations();
            }
        }
        public double GetShorterDisplayDimensionDp()
        {
            int height = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayHeightDp;
            int width = Skeleton.Mobile.Framework.Device.Device.Instance.DisplayMeasures.DisplayWidthDp;
            // Returns the smaller of width and height, so the result does not change with
            // orientation.
            return width < height ? width : height;
        }

        /// <summary>
        /// Pushes the page only when the top of the root stack is not already the same type, so
        /// repeated taps do not stack duplicates. Any other page of the same type lower in the
        /// stack is not checked.
        /// </summary>
        public static void SafeGoToPage(Page page)
        {
            var pageStack = RootPage.RootNavigationPage.Navigation.NavigationStack;
            // Indexes Count - 1 directly, which requires the root stack to hold at least one page.
            if (pageStack[pageStack.Count - 1].GetType() != page.GetType())
            {
                RootPage.RootNavigationPage.PushAsync(page);
            }
        }

        public override Color LoadingTextColor => (Color)Application.Current.Resources["PrimaryBackgroundTextColor"];

        public override Color ProgressBarColor => (Color)Application.Current.Resources["AccentColor"];
    }
}
