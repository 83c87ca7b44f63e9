/*
 * Lets an app offer crash reports through its own UI: subclasses supply the dialog and the report
 * page, and this base class decides when to show them. CheckErrorReport looks for a fatal error
 * saved by ErrorManager, SendErrorReport wraps a live exception, and both end at
 * ShowErrorReportPage with the app ID and version given at construction.
 */
using System;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport
{
    public abstract class AbsErrorReportAssistant
    {
        private string appID;
        private string appVersion;

        public AbsErrorReportAssistant(string appID, string version)
        {
            this.appID = appID;
            this.appVersion = version;
        }

        public bool CheckErrorReport(string databaseName = "", EventHandler cancelHandler = null)
        {
            var report = new ErrorManager().CheckFatalError(appID, appVersion);

            if (report != null)
            {
                report.Version = appVersion;
                // The send action opens the report page for the same database; the caller's
                // cancelHandler becomes the don't-send action.
                ShowSendErrorDialog((sender, e) => { ShowErrorReportPage(report, databaseName); }, cancelHandler, report.ErrorMessage);
                // False tells the caller a saved error is being offered; true means none was
                // found.
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SendErrorReport(Exception ex, string databaseName = "")
        {
            var report = new ErrorReportModel(ex, appID, appVersion);
            ShowErrorReportPage(report, databaseName);
        }

        protected abstract void ShowErrorReportPage(ErrorReportModel report, string databaseName);

        protected abstract void ShowSendErrorDialog(EventHandler sendButton, EventHandler dontSendButton, string errorDesription);

    }
}
