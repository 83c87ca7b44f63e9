/*
 * Lays an activity indicator and a label over the page content through a control template, and
 * drives them either directly or through a BackgroundViewModel set as the binding context. When a
 * view model is present, SetBackgroundWorking writes to it, and the page redraws the overlay from
 * its PropertyChanged events, so the view model holds the busy state. Its CloseRequested event
 * pops the page. The lifecycle overrides keep IsActive in step on both page and view model, and
 * they turn the first appearance and the first size into one-time hooks.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Controls.Forms.Pages;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication
{
    /// <summary>
    /// Page that lays a progress indicator with a loading text over its content while it works in
    /// the background. With a <see cref="BackgroundViewModel"/> as binding context the page shows
    /// the view model's busy state, and its own calls go to the view model.
    /// </summary>
    public class BackgroundWorkingPage : ContentPage, IBackgroundPage
    {
        #region Fields

        private readonly StackLayout overlay;

        private readonly ActivityIndicator progressIndicator;

        private readonly Label loadingLabel;

        private BackgroundViewModel viewModel;

        private bool pageLoaded;

        private bool viewLoaded;

        private OrientationMode orientation;

        #endregion

        public BackgroundWorkingPage()
        {
            progressIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center };
            loadingLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            overlay = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { progressIndicator, loadingLabel }
            };

            // The ContentPresenter shows whatever Content a subclass sets. The overlay, added
            // after it in the same grid cell, sits on top.
            ControlTemplate = new ControlTemplate(() => new Grid { Children = { new ContentPresenter(), overlay } });
        }

        #region Properties

        public bool IsActive { get; private set; }

        public virtual Color LoadingTextColor => Color.Default;

        public virtual Color ProgressBarColor => Color.Default;

        #endregion

        #region Background working

        public void SetBackgroundWorking(bool isInBackgroundWorking, string loadingText = "")
        {
            // With a view model present, the overlay is not touched here. It changes only through
            // ViewModel_PropertyChanged.
            if (viewModel != null)
            {
                viewModel.SetBackgroundWorking(isInBackgroundWorking, loadingText);
            }
            else
            {
                SetBackgroundWorkingInternal(isInBackgroundWorking, loadingText);
            }
        }

        /// <summary>
        /// Shows or hides the indicator and its text, leaving the view model alone.
        /// </summary>
        protected void SetBackgroundWorkingInternal(bool isInBackgroundWorking, string loadingText)
        {
            loadingLabel.Text = loadingText;
            // The colours are read on each call, so a subclass's LoadingTextColor and
            // ProgressBarColor overrides apply even though the constructor never sets them.
            loadingLabel.TextColor = LoadingTextColor;
            // An empty or null text hides the label and leaves only the spinner.
            loadingLabel.IsVisible = !string.IsNullOrEmpty(loadingText);
            progressIndicator.Color = ProgressBarColor;
            progressIndicator.IsRunning = isInBackgroundWorking;
            overlay.IsVisible = isInBackgroundWorking;
        }

        public void ResetAllProgressReport()
        {
            SetBackgroundWorking(false);
        }

        public void ClosePage()
        {
            // Pops the page from this page's navigation stack. The returned task is not awaited,
            // so the caller goes on at once.
            Navigation.PopAsync();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BackgroundViewModel.IsInBackgroundWorking) || e.PropertyName == nameof(BackgroundViewModel.LoadingText))
            {
                SetBackgroundWorkingInternal(viewModel.IsInBackgroundWorking, viewModel.LoadingText);
            }
        }

        private void ViewModel_CloseRequested(object sender, System.EventArgs e)
        {
            ClosePage();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Handlers are detached from the previous view model first, so a replaced context no
            // longer drives this page's overlay or closes it.
            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                viewModel.CloseRequested -= ViewModel_CloseRequested;
            }

            viewModel = BindingContext as BackgroundViewModel;

            if (viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                viewModel.CloseRequested += ViewModel_CloseRequested;
                // The new view model gets the page's current activity and busy state at once,
                // since it may be bound after OnAppearing has already run.
                viewModel.IsActive = IsActive;
                SetBackgroundWorkingInternal(viewModel.IsInBackgroundWorking, viewModel.LoadingText);
            }
        }

        #endregion

        #region Page lifecycle

        /// <summary>
        /// Runs once, on the first appearance.
        /// </summary>
        public virtual Task OnPageLoaded()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs once, when the page first gets a size.
        /// </summary>
        protected virtual void OnViewLoad(double width, double height, OrientationMode orientation)
        {
        }

        /// <summary>
        /// Runs when a later size turns the page between portrait and landscape.
        /// </summary>
        protected virtual void OnOrientationChanged(double width, double height, OrientationMode orientation)
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            SetActive(true);

            // The flag is set before the await, so a second appearance during a long OnPageLoaded
            // does not start it again.
            if (!pageLoaded)
            {
                pageLoaded = true;
                await OnPageLoaded();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            SetActive(false);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A width or height of zero or less is ignored and does not count as the first size.
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // A square size counts as portrait. For example, 400 by 800 is portrait and 800 by 400
            // is landscape.
            var newOrientation = width > height ? OrientationMode.Landscape : OrientationMode.Portrait;

            if (!viewLoaded)
            {
                viewLoaded = true;
                // The first orientation is stored without raising OnOrientationChanged, so that
                // hook fires only on a later switch.
                orientation = newOrientation;
                OnViewLoad(width, height, newOrientation);
            }
            else if (orientation != newOrientation)
            {
                orientation = newOrientation;
                OnOrientationChanged(width, height, newOrientation);
            }
        }

        private void SetActive(bool isActive)
        {
            IsActive = isActive;

            if (viewModel != null)
            {
                viewModel.IsActive = isActive;
            }
        }

        #endregion
    }
}
