/*
 * A manager assistant for Forms pages: after an error it closes the page through Navigation and
 * routes error reports into the ErrorReportAssistant flow, so the report page opens as a
 * TErrorPage on the same navigation stack. Subclasses supply Navigation and, through
 * CreateFactoryInstance, the factory.
 */
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Controls.Dialogs;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport;
using Skeleton.Mobile.Framework.Error.Forms.ErrorReport;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Device;
using System;
using Xamarin.Forms;

namespace Skeleton.Mobile.Framework.Error.Forms.Tools
{
    public abstract class AbsReportManagerAssistant<TErrorPage> : AbsManagerAssistant where TErrorPage : Page
    {
        protected abstract INavigation Navigation { get; }

        public AbsReportManagerAssistant(Skeleton.Mobile.Framework.Controls.Assistant.IBackgroundPage page, Skeleton.Mobile.Framework.Data.Manager.IManager manager = null, string loadingText = "", bool startPageBackgroundWorking = true, bool finishAfterError = false, bool showDialogAfterError = true, bool showDialogAfterNetworkError = true) : base(page, manager, loadingText, startPageBackgroundWorking, finishAfterError, showDialogAfterError, showDialogAfterNetworkError)
        {
        }

        protected override void ClosePageAfterErrorDialog()
        {

            Navigation.PopAsync();
        }

        /// <summary>
        /// A new factory is created for each report. Its database name goes to SendErrorReport, and
        /// the same factory is passed on to the report page and its view model.
        /// </summary>
        protected override void SendReport(Exception ex)
        {
            IManagerAssistantFactory assistantFactory = CreateFactoryInstance();
            ErrorReportAssistant<TErrorPage> errorReport = new ErrorReportAssistant<TErrorPage>(Navigation, assistantFactory);

            errorReport.SendErrorReport(ex, assistantFactory.DatabaseName);
        }
    }
}
