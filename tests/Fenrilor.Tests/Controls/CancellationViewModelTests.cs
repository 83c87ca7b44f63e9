/*
 * Checks CancellationViewModel in four cases. A load cancelled while it runs is run again by
 * CheckAndRefreshCanceledOperations with a new token. A cancel after a finished load cancels the
 * token without reloading. CanBeCancelled returning false blocks cancelling. A load stopped by its
 * token yields false. LoadingViewModel holds each load on a TaskCompletionSource so the test can
 * call Cancel while the load is still running, and it records each token so the runs can be told
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xunit;

namespace Fenrilor.Tests.Controls
{
    public class CancellationViewModelTests
    {
        /// <summary>
        /// Each load waits for the test to release it and records the token it ran with.
        /// </summary>
        private class LoadingViewModel : CancellationViewModel
        {
            public readonly List<CancellationToken> Tokens = new List<CancellationToken>();
            /// <summary>
            /// A TaskCompletionSource completes only once, so a reload after the first release
            /// finds the task already done and goes straight through.
            /// </summary>
            public TaskCompletionSource<bool> Release = new TaskCompletionSource<bool>();
            public bool Cancellable = true;
            public bool ThrowWhenCanceled;

            protected override async Task<bool> LoadDataInternal()
            {
                var result = await base.LoadDataInternal();
                // Recorded after the base load, so the token is the one this run uses.
                Tokens.Add(CancelToken);
                await Release.Task;
                if (ThrowWhenCanceled)
                {
                    // Throws OperationCanceledException if Cancel came first, and the last test
                    // expects LoadData to turn that into false.
                    CancelToken.ThrowIfCancellationRequested();
                }
                return result;
            }

            protected override bool CanBeCancelled() => Cancellable;

            public CancellationToken Token => CancelToken;
        }

        [Fact]
        public async Task LoadCancelledWhileRunningIsRunAgainWithAFreshToken()
        {
            var viewModel = new LoadingViewModel();
            var loading = viewModel.LoadData();

            viewModel.Cancel();
            viewModel.Release.SetResult(true);
            await loading;
            // Finds the cancelled run and starts one reload, and the second call below finds
            // nothing left to redo.
            await viewModel.CheckAndRefreshCanceledOperations();

            Assert.Equal(2, viewModel.Tokens.Count);
            Assert.True(viewModel.Tokens[0].IsCancellationRequested);
            Assert.False(viewModel.Tokens[1].IsCancellationRequested);

            await viewModel.CheckAndRefreshCanceledOperations();
            // Still two tokens, because the reload finished and nothing is pending.
            Assert.Equal(2, viewModel.Tokens.Count);
        }

        [Fact]
        public async Task CancelAfterTheLoadStopsLaterWorkButDoesNotReload()
        {
            var viewModel = new LoadingViewModel();
            viewModel.Release.SetResult(true);
            Assert.True(await viewModel.LoadData());

            viewModel.Cancel();
            // The load had already succeeded, so the token is cancelled but there is no operation
            // to run again.
            await viewModel.CheckAndRefreshCanceledOperations();

            Assert.True(viewModel.Token.IsCancellationRequested);
            Assert.Single(viewModel.Tokens);
        }

        [Fact]
        public async Task NothingIsCancelledWhileCancellingIsNotAllowed()
        {
            var viewModel = new LoadingViewModel { Cancellable = false };
            var loading = viewModel.LoadData();

            viewModel.Cancel();
            viewModel.Release.SetResult(true);
            await loading;
            await viewModel.CheckAndRefreshCanceledOperations();

            // With Cancellable false, Cancel leaves the running token untouched and no reload
            // follows.
            Assert.False(viewModel.Tokens[0].IsCancellationRequested);
            Assert.Single(viewModel.Tokens);
        }

        [Fact]
        public async Task LoadStoppedByItsTokenReturnsFalse()
        {
            var viewModel = new LoadingViewModel { ThrowWhenCanceled = true };
            var loading = viewModel.LoadData();

            viewModel.Cancel();
            viewModel.Release.SetResult(true);

            // LoadData is expected to catch the cancellation and return false rather than throw.
            Assert.False(await loading);
        }
    }
}
