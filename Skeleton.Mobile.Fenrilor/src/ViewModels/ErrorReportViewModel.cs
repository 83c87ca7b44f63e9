using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Data.Configuration;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The error report page's view model with the app's texts and web services.
    /// </summary>
    public class ErrorReportViewModel : Framework.Error.Forms.ErrorReport.ErrorReportViewModel
    {
        protected override string SendingReportString => "ErrorReport_Sending".LocalizeResx();

        protected override string ReportSuccessfullySendedTitle => "ErrorReport_Title".LocalizeResx();

        protected override string ReportSuccessfullySendedMessage => "ErrorReport_Succeeded".LocalizeResx();

        protected override string ReportUnsuccessfullySendedTitle => "ErrorReport_Title".LocalizeResx();

        protected override string ReportUnsuccessfullySendedMessage => "ErrorReport_Failed".LocalizeResx();

        public override AbsConfigurationFactory ConfigurationFactory => new FenrilorConfigurationFactory();

        protected override string InputNotValidTitle => "ErrorReport_InputNotValidTitle".LocalizeResx();

        protected override string InputNotValidMessage => "ErrorReport_InputNotValidMessage".LocalizeResx();

        /// <summary>
        /// The log check box with the size of the log that goes with the report, e.g. "Attach log
        /// (2.56 kB)".
        /// </summary>
        public string LogCheckBoxText => "ErrorReport_Log".LocalizeResx() + LogSize;
    }
}
