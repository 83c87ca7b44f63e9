using System;
using System.Threading;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Controls.Forms.ViewModels
{
    /// <summary>
    /// View model whose loading can be cancelled when its page is left and that loads again when
    /// the page comes back, if a load was cut short.
    /// </summary>
    public class CancellationViewModel : BackgroundViewModel
    {
        #region Fields

        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Set while LoadData runs.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// A load was cancelled before it finished and is to be run again.
        /// </summary>
        private bool loadCanceled;

        #endregion

        /// <summary>
        /// Token of the last LoadData; it stays valid for work that goes on after the load returned.
        /// </summary>
        protected CancellationToken CancelToken
        {
            get { return cancellationTokenSource?.Token ?? CancellationToken.None; }
        }

        #region Methods

        /// <summary>
        /// Runs <see cref="LoadDataInternal"/> with a fresh token. A load stopped by <see cref="Cancel"/>
        /// returns false.
        /// </summary>
        public async Task<bool> LoadData()
        {
            var source = new CancellationTokenSource();
            cancellationTokenSource = source;
            loadCanceled = false;
            isLoading = true;

            try
            {
                return await LoadDataInternal();
            }
            catch (OperationCanceledException) when (source.IsCancellationRequested)
            {
                return false;
            }
            finally
            {
                if (cancellationTokenSource == source)
                {
                    isLoading = false;
                }
            }
        }

        protected virtual Task<bool> LoadDataInternal()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Cancels the current token if <see cref="CanBeCancelled"/> allows; a load still running is
        /// remembered for <see cref="CheckAndRefreshCanceledOperations"/>.
        /// </summary>
        public void Cancel()
        {
            if (!CanBeCancelled() || cancellationTokenSource == null || cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            cancellationTokenSource.Cancel();

            if (isLoading)
            {
                loadCanceled = true;
            }
        }

        protected virtual bool CanBeCancelled()
        {
            return true;
        }

        /// <summary>
        /// Loads again if the last load was cancelled before it finished.
        /// </summary>
        public async Task CheckAndRefreshCanceledOperations()
        {
            if (loadCanceled)
            {
                loadCanceled = false;
                await LoadData();
            }
        }

        #endregion
    }
}
