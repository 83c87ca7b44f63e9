using System;
using Skeleton.Mobile.Framework.Controls.Assistant;

namespace Skeleton.Mobile.Framework.Controls.Forms.ViewModels
{
    /// <summary>
    /// View model that the manager assistant drives as its page: it keeps the busy flag and the
    /// loading text, which the bound <see cref="ProgressIndication.BackgroundWorkingPage"/> shows.
    /// </summary>
    public class BackgroundViewModel : ViewModel, IBackgroundPage
    {
        #region Fields

        private bool isInBackgroundWorking;

        private string loadingText = string.Empty;

        #endregion

        #region Properties

        public bool IsInBackgroundWorking
        {
            get { return isInBackgroundWorking; }
        }

        public string LoadingText
        {
            get { return loadingText; }
        }

        /// <summary>
        /// True unless the bound page is hidden; the assistant shows error dialogs only while it holds.
        /// </summary>
        public bool IsActive { get; set; } = true;

        #endregion

        /// <summary>
        /// Asks the bound page to close itself.
        /// </summary>
        internal event EventHandler CloseRequested;

        #region Methods

        /// <summary>
        /// The text is taken on every call; the flag only when it changes, which then calls
        /// <see cref="IsInBackgroundWorkingChanged"/>.
        /// </summary>
        public void SetBackgroundWorking(bool isInBackgroundWorking, string loadingText = "")
        {
            if (this.loadingText != loadingText)
            {
                this.loadingText = loadingText;
                OnPropertyChanged(nameof(LoadingText));
            }

            if (this.isInBackgroundWorking != isInBackgroundWorking)
            {
                this.isInBackgroundWorking = isInBackgroundWorking;
                IsInBackgroundWorkingChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged for IsInBackgroundWorking; overrides call the base.
        /// </summary>
        protected virtual void IsInBackgroundWorkingChanged()
        {
            OnPropertyChanged(nameof(IsInBackgroundWorking));
        }

        /// <summary>
        /// A view model has no progress bars of its own, so resetting them stops the busy state.
        /// </summary>
        public void ResetAllProgressReport()
        {
            SetBackgroundWorking(false);
        }

        public void ClosePage()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
