/*
 * Checks BackgroundViewModel's busy state through a subclass that counts
 * IsInBackgroundWorkingChanged calls. Setting the same flag again only updates the loading text,
 * resetting progress clears both flag and text, and a BackgroundWorkingPage forwards busy calls to
 * the view model in its BindingContext.
 */
using System.Collections.Generic;
using Skeleton.Mobile.Framework.Controls.Forms.ProgressIndication;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xunit;

namespace Fenrilor.Tests.Controls
{
    public class BackgroundViewModelTests
    {
        private class CountingViewModel : BackgroundViewModel
        {
            public int Changes;

            protected override void IsInBackgroundWorkingChanged()
            {
                base.IsInBackgroundWorkingChanged();
                // The count is taken after the base handler runs, so each count stands for one
                // real change of the flag.
                Changes++;
            }
        }

        [Fact]
        public void BusyStateChangesOnlyWhenTheFlagChanges()
        {
            var viewModel = new CountingViewModel();
            var raised = new List<string>();
            viewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            viewModel.SetBackgroundWorking(true, "Loading");
            viewModel.SetBackgroundWorking(true, "Still loading");

            Assert.True(viewModel.IsInBackgroundWorking);
            Assert.Equal("Still loading", viewModel.LoadingText);
            Assert.Equal(1, viewModel.Changes);
            // The second call keeps the flag as it was, so it raises only LoadingText, and
            // IsInBackgroundWorking is raised once.
            Assert.Equal(new[] { "LoadingText", "IsInBackgroundWorking", "LoadingText" }, raised);
        }

        [Fact]
        public void ResettingProgressEndsTheBusyState()
        {
            var viewModel = new CountingViewModel();
            viewModel.SetBackgroundWorking(true, "Loading");

            viewModel.ResetAllProgressReport();

            Assert.False(viewModel.IsInBackgroundWorking);
            Assert.Equal(string.Empty, viewModel.LoadingText);
            // Two changes: on for the load and off for the reset.
            Assert.Equal(2, viewModel.Changes);
        }

        [Fact]
        public void PageBusyCallsGoToItsViewModel()
        {
            var viewModel = new CountingViewModel();
            var page = new BackgroundWorkingPage { BindingContext = viewModel };

            page.SetBackgroundWorking(true);
            viewModel.SetBackgroundWorking(false);

            Assert.Equal(2, viewModel.Changes);
            // The two changes are the page's forwarded true and the direct false, and IsActive is
            // expected to be false afterwards.
            Assert.False(viewModel.IsActive);
        }
    }
}
