using System.Collections.Generic;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.Pages.TabPageLoading
{
    /// <summary>
    /// Tabbed page that loads its view model before it has any tabs: on the first appearance it
    /// creates the view model, awaits its LoadData, then adds the pages and calls OnDataLoaded.
    /// </summary>
    public abstract class AbsLoadingTabPage : TabbedPage
    {
        private bool loadingStarted;

        /// <summary>
        /// Runs before <see cref="GetPages"/>, so the pages can use the view model.
        /// </summary>
        protected abstract CancellationViewModel CreateLoadingViewModel();

        protected abstract List<Page> GetPages();

        public abstract void OnDataLoaded();

        protected void StartLoadingAnimation()
        {
            IsBusy = true;
        }

        protected void StopLoadingAnimation()
        {
            IsBusy = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (loadingStarted)
            {
                return;
            }

            loadingStarted = true;
            StartLoadingAnimation();

            var viewModel = CreateLoadingViewModel();
            await viewModel.LoadData();

            foreach (var page in GetPages())
            {
                Children.Add(page);
            }

            OnDataLoaded();
            StopLoadingAnimation();
        }
    }
}
