/*
 * Gives activities a loading overlay and a progress bar that follows a sequence of ProgressReport
 * objects one at a time. OnCreate sets the content view and inflates the overlay into the
 * mainContent layout, and SetBackgroundWorking then shows or hides it. SetProgressReport starts a
 * sequence, and ChangeCurrentProgress subscribes to the next unfinished report. OnProgressChanged
 * updates the bar on the UI thread and moves on when the current report completes. progressReports
 * and currentReport hold that state, and progressReports is null whenever no sequence runs.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Controls.Droid.Activities;
using Skeleton.Mobile.Framework.Data.BackgroundWorking;
using System;

namespace Skeleton.Mobile.Framework.Controls.Droid.BackgroundWorking
{
    [Activity(Label = "")]
    public abstract class BackgroundWorkingActivity : SupportTrackedActivity,IBackgroundPage
    {
        private RelativeLayout loadingView;
        /// <summary>
        /// Non-null only while a sequence runs; finished entries are set to null as the sequence
        /// passes them.
        /// </summary>
        private ProgressReport[] progressReports;
        /// <summary>
        /// Index of the report being followed; -1 before the first one is picked.
        /// </summary>
        private int currentReport;
        private ProgressBar progressLine;
        private TextView progressText;
        private bool isActive;

        protected abstract int ContentViewId { get; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            isActive = true;
            // The content view must be set before initialization, because initialization looks up
            // mainContent in it.
            SetContentView(ContentViewId);
            InitializeBackgroundWorkingView();
        }

        protected override void OnResume()
        {
            base.OnResume();
            isActive = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            isActive = false;
        }

        protected virtual int LoadingLayout
        {
            get
            {
                return Resource.Layout.LoadingLayout;
            }
        }

        protected void InitializeBackgroundWorkingView()
        {
            if (loadingView == null)
            {
                RelativeLayout mainView = FindViewById<RelativeLayout>(Resource.Id.mainContent);

                if (mainView != null)
                {
                    // Inflating with mainView as the root attaches the overlay inside it. If
                    // mainContent is absent, loadingView stays null and SetBackgroundWorking
                    // throws.
                    LayoutInflater.Inflate(LoadingLayout, mainView);
                    loadingView = FindViewById<RelativeLayout>(Resource.Id.backgroundView);
                    loadingView.Visibility = Android.Views.ViewStates.Gone;
                }
            }
        }

        public virtual void SetBackgroundWorking(bool backgroundWorking, string text = "")
        {
            if (loadingView != null)
            {
                // When showing, the message is set first and the overlay is brought to the front
                // so it covers the content. When hiding, the message is replaced by text, which
                // defaults to empty.
                if (backgroundWorking)
                {
                    SetLoadingMessage(text);
                    loadingView.Visibility = Android.Views.ViewStates.Visible;
                    loadingView.BringToFront();
                }
                else
                {
                    loadingView.Visibility = Android.Views.ViewStates.Gone;
                    SetLoadingMessage(text);
                }
            }
            else
            {
                throw new NullReferenceException("BackgroundWorkingView is not initilalize");
            }
        }

        public virtual void SetBackgroundWorking(bool backgroundWorking, int textId)
        {
            SetBackgroundWorking(backgroundWorking, Resources.GetString(textId));
        }

        private void SetLoadingMessage(string message)
        {
            TextView textView = FindViewById<TextView>(Resource.Id.loadingMessage);
            if (textView != null)
            {
                textView.Text = message;
            }
        }

        public bool BackgroundWorkingInitialized
        {
            get
            {
                return loadingView != null;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        protected virtual void SetProgressReport(params ProgressReport[] progressReports)
        {
            // Only one sequence may run at a time. The progress views are looked up before
            // ChangeCurrentProgress, whose reset writes to them, and the index starts at -1 so the
            // first increment lands on 0.
            if (this.progressReports == null)
            {
                InitializeProgressLine();
                this.progressReports = progressReports;
                currentReport = -1;
                ChangeCurrentProgress();
            }
            else
            {
                throw new InvalidOperationException("Předchozí progress report ještě nebyl dokončen nelze nastavit nový");
            }
        }

        private void ChangeCurrentProgress()
        {
            ResetProgressReport();
            currentReport++;
            // Finished reports are skipped: for [done, pending, pending] the index goes -1, 0, 1,
            // and the second report is followed. When the index reaches the end, for example with
            // an empty array, the sequence is cleared.
            while (currentReport < progressReports.Length && progressReports[currentReport].IsCompleted)
            {
                currentReport++;
            }
            if (currentReport < progressReports.Length)
            {
                progressReports[currentReport].ProgressChanged += OnProgressChanged;
            }
            else
            {
                this.progressReports = null;
            }
        }

        private void OnProgressChanged(object sender, PercentProgress e)
        {
            RunOnUiThread(() =>
            {
                if (!e.IsCompleted)
                {
                    if (progressLine.Visibility != Android.Views.ViewStates.Visible)
                    {
                        progressLine.Visibility = Android.Views.ViewStates.Visible;
                        progressText.Visibility = Android.Views.ViewStates.Visible;
                    }

                    // Percent is scaled by 100 and truncated, so 0.425 shows as 42 %.
                    var progress = (int)(e.Percent * 100);
                    progressLine.Progress = progress;
                    progressText.Text = $"{progress} %";
                }
                else
                {
                    // A completed report moves on to the next one in the sequence, but only if it
                    // is still the current report of the running sequence.
                    var reports = this.progressReports;
                    if (reports != null && currentReport >= 0 && currentReport < reports.Length && ReferenceEquals(reports[currentReport], sender))
                    {
                        this.ChangeCurrentProgress();
                    }
                }
            });
        }

        protected void ResetProgressReport()
        {
            // Requires InitializeProgressLine to have run, because both views are used without a
            // null check.
            progressText.Visibility = Android.Views.ViewStates.Gone;
            progressLine.Visibility = Android.Views.ViewStates.Gone;

            // The previous report is unsubscribed and its slot cleared, which keeps it from being
            // followed again.
            if (currentReport > -1 && this.progressReports != null && this.progressReports[currentReport] != null)
            {
                this.progressReports[currentReport].ProgressChanged -= OnProgressChanged;
                this.progressReports[currentReport] = null;
            }
        }

        public void ResetAllProgressReport()
        {
            // Stops a running sequence so SetProgressReport can be called again; it does nothing
            // when none is running.
            if (this.progressReports != null)
            {
                ResetProgressReport();
                this.progressReports = null;
            }
        }

        private void InitializeProgressLine()
        {
            // The views are looked up only once and kept for later sequences.
            if (progressLine == null)
            {
                this.progressLine = FindViewById<ProgressBar>(Resource.Id.progressLine);
                this.progressText = FindViewById<TextView>(Resource.Id.loadingProgress);
                this.progressText.Text = $"{0} %";
                this.progressLine.Progress = 0;
            }
        }

        public void ClosePage()
        {
            Finish();
        }
    }
}
