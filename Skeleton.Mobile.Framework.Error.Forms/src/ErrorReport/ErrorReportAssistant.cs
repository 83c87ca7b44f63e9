/*
 * Adapts the shared error-report flow to Xamarin.Forms. The base class gets the factory's
 * application ID and the running app's version. When the base flow needs UI, this class either
 * pushes a TErrorPage onto the stored navigation through ErrorReportViewModel.ShowPage or shows
 * the standard send/don't-send dialog.
 */
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Error.Forms.ErrorReport;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Device;
using System;
using Skeleton.Mobile.Framework.Controls.Dialogs;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Error.Forms.ErrorReport
{
    public class ErrorReportAssistant<TErrorPage> : AbsErrorReportAssistant where TErrorPage : Page
    {
        INavigation navigation;
        IManagerAssistantFactory assistantFactory;

        public ErrorReportAssistant(INavigation navigation, IManagerAssistantFactory assistantFactory) : base(assistantFactory.ApplicationID, Device.Device.Instance.CurrentAppManager.Version)
        {
            this.navigation = navigation;
            this.assistantFactory = assistantFactory;

        }

        /// <summary>
        /// The database name is dropped here, because the view model later reads it from the same
        /// factory through its DatabaseName.
        /// </summary>
        protected override void ShowErrorReportPage(ErrorReportModel report, String databaseName)
        {
            ErrorReportViewModel.ShowPage<TErrorPage>(report, assistantFactory, this.navigation);
        }

        protected override void ShowSendErrorDialog(EventHandler sendButton, EventHandler dontSendButton, String errorDesription)
        {
            StandardDialogs.ShowSendErrorDialog(sendButton, dontSendButton, errorDesription, true);
        }

    }
}
