/*
 * Drives an error-report page. ShowPage places the report, factory and navigation in static fields
 * and pushes a new page instance. The view model's constructor takes the report and factory
 * exactly once through LoadData, which clears them, so ShowPage must run before each view model is
 * created. The user then sets description, email, log and database options. SendCommand validates
 * the input, sends the report through an ErrorManager inside a manager assistant, and reports the
 * outcome with dialogs. Subclasses supply every user-facing text and the configuration factory.
 */
using System;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport;
using Skeleton.Mobile.Framework.Controls.Assistant;
using System.Windows.Input;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Device;
using System.Threading.Tasks;
using System.Threading;
using Skeleton.Mobile.Framework.Controls.Dialogs;

namespace Skeleton.Mobile.Framework.Error.Forms.ErrorReport
{
    public abstract class ErrorReportViewModel : BackgroundViewModel
    {

        #region Constants

        /// <summary>
        /// Settings key whose stored value prefills Email when the page opens.
        /// </summary>
        private const String UserEmailKey = "Error.Forms.Error.ReportErrorReportViewModel.Email";

        #endregion

        #region Properties

        /// <summary>
        /// These static fields are hand-off slots written by ShowPage and emptied by LoadData. They
        /// are static because the page is created by Activator with no arguments, so nothing can
        /// reach the view model's constructor directly.
        /// </summary>
        private static ErrorReportModel report;
        private static IManagerAssistantFactory assistantFactory;
        /// <summary>
        /// LoadData never clears this field, so Cancel and the pop after a successful send use the
        /// navigation from the latest ShowPage call.
        /// </summary>
        private static INavigation staticNavigationPage;
        /// <summary>
        /// These are the per-instance copies taken out of the static slots by the constructor, and
        /// they are used for the rest of this view model's life.
        /// </summary>
        private ErrorReportModel currentReport;
        private IManagerAssistantFactory reportManagerAssistant;

        protected abstract String SendingReportString { get; }

        private String description;
        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        private String email;
        public String Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

        private Boolean log;
        public Boolean Log
        {
            get
            {
                return log;
            }
            set
            {
                log = value;
                OnPropertyChanged("Log");
            }
        }

        private Boolean database;
        public Boolean Database
        {
            get
            {
                return database;
            }
            set
            {
                database = value;
                OnPropertyChanged("Database");
            }
        }


        protected abstract String ReportSuccessfullySendedTitle { get; }


        protected abstract String ReportSuccessfullySendedMessage { get; }


        protected abstract String ReportUnsuccessfullySendedTitle { get; }


        protected abstract String ReportUnsuccessfullySendedMessage { get; }


        public abstract AbsConfigurationFactory ConfigurationFactory { get; }


        /// <summary>
        /// Holds ready-made suffix text such as " (12.35 kB)", not a number.
        /// </summary>
        private String logSize;
        public String LogSize
        {
            get
            {
                return logSize;
            }
            set
            {
                logSize = value;
                OnPropertyChanged("LogSize");
            }
        }

        private String databaseSize;
        public String DatabaseSize
        {
            get
            {
                return databaseSize;
            }
            set
            {
                databaseSize = value;
                OnPropertyChanged("DatabaseSize");
            }
        }


        private Boolean isInternal;
        public Boolean IsInternal
        {
            get
            {
                return isInternal;
            }
            set
            {
                isInternal = value;
                OnPropertyChanged("IsInternal");
            }
        }



        public ICommand SendCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// A null report is replaced by an empty one built from the factory's application ID and
        /// the app version. The static fields are set before the page is created so the view model
        /// can read them during construction. TErrorPage needs a public parameterless constructor
        /// for Activator, and PushAsync is not awaited.
        /// </summary>
        public static void ShowPage<TErrorPage>(ErrorReportModel reportInput, IManagerAssistantFactory assistantFactory, INavigation navigationPage) where TErrorPage : Page
        {

            if (reportInput == null)
            {
                reportInput = new ErrorReportModel(string.Empty, assistantFactory.ApplicationID, Device.Device.Instance.CurrentAppManager.Version);
            }

            staticNavigationPage = navigationPage;
            report = reportInput;

            assistantFactory.CommitConnectionCache();
            ErrorReportViewModel.assistantFactory = assistantFactory;

            navigationPage.PushAsync(Activator.CreateInstance<TErrorPage>());
        }

        public static void ShowPage<TErrorPage>(IManagerAssistantFactory assistantFactory, INavigation navigationPage) where TErrorPage : Page
        {
            ShowPage<TErrorPage>(null, assistantFactory, navigationPage);
        }

        /// <summary>
        /// The slots are consumed one at a time: the pending report is returned, the factory is
        /// handed out through the out parameter, and both statics are nulled. A second view model
        /// built without a new ShowPage call finds no report, pops the current page and gets null
        /// for both the report and the factory.
        /// </summary>
        private static ErrorReportModel LoadData(INavigation navigationPage, out IManagerAssistantFactory reportManagerAssistant)
        {
            if (report != null)
            {
                ErrorReportModel tmpReport = report;
                report = null;


                reportManagerAssistant = assistantFactory;
                assistantFactory = null;

                return tmpReport;
            }
            else
            {
                navigationPage.PopAsync();
                reportManagerAssistant = null;
                return null;
            }


        }


        /// <summary>
        /// Email falls back to an empty string when nothing is stored. If LoadData returned null,
        /// every option keeps its default while the page is being popped.
        /// </summary>
        public ErrorReportViewModel()
        {

            SendCommand = new Command(SendCommand_ExecuteCommand);
            CancelCommand = new Command(CancelCommand_ExecuteCommand);

            Email = Device.Device.Instance.Settings.GetVariable(UserEmailKey, string.Empty);

            currentReport = LoadData(staticNavigationPage, out reportManagerAssistant);

            if (currentReport != null)
            {
                this.Log = true;
                this.IsInternal = false;

                // The log length is divided by 1000, and "0.##" trims trailing zeros. For example,
                // 12345 gives " (12.35 kB)" and 2000 gives " (2 kB)".
                LogSize = string.Format(" ({0:0.##} kB)", ErrorLog.Instance.Length / 1000.0f);

                // Database is switched on only when the factory names a database; otherwise it
                // stays false and DatabaseSize stays null.
                if (!String.IsNullOrEmpty(reportManagerAssistant.DatabaseName))
                {
                    Database = true;

                    long databaseLength = !string.IsNullOrEmpty(reportManagerAssistant.DatabaseName) ? Device.Device.Instance.SQLiteManager.GetLength(reportManagerAssistant.DatabaseName) : 0;

                    DatabaseSize = string.Format(" ({0:0.##} kB)", databaseLength / 1000.0f);
                }
            }
        }


        /// <summary>
        /// The method is async void because it is the command's callback. The
        /// OnSendCommandExecuting hook runs before validation, so it runs even when the input turns
        /// out to be invalid.
        /// </summary>
        async void SendCommand_ExecuteCommand()
        {

            OnSendCommandExecuting();
            await this.SendReport(Description, Email, Log, Database, CancellationToken.None);
        }

        protected virtual void OnSendCommandExecuting()
        {

        }

        async Task SendReport(String description, String email, Boolean log, Boolean database, CancellationToken token)
        {
            if (IsInputValid(description, email, log, database))
            {


                // Description and email are written onto the shared report model only after
                // validation passes.
                currentReport.Comment = description;
                currentReport.Email = email;



                ErrorManager errorManager = new ErrorManager();
                ReportResult result;

                // The send runs inside an assistant from the factory, with this view model as the
                // page and SendingReportString as its text. The using block disposes the assistant
                // as soon as the send returns, before any result dialog appears.
                using (var assistant = reportManagerAssistant.CreateManagerAssistant(this, errorManager, SendingReportString, true, false, true))
                {
                    // The database name is passed only when Database is checked, and the error log
                    // is included only when Log is checked.
                    result = await errorManager.SendReport(currentReport, database ? reportManagerAssistant.DatabaseName : null, ConfigurationFactory, token, IsInternal, new Log.Log[] { log ? ErrorLog.Instance : null });
                }

                Device.Device.Instance.Settings.SetVariable(email, ErrorReportViewModel.UserEmailKey);

                // Success closes the page after its message; NotSaved and UploadError tell the user
                // that the report was not sent and leave the page open.
                switch (result)
                {
                    case ReportResult.Success:

                        // The alert runs on the main thread. ContinueWith may resume off the UI
                        // thread, so the pop that closes the page is queued back onto the main
                        // thread after the alert is dismissed.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await Application.Current.MainPage.DisplayAlert(ReportSuccessfullySendedTitle, ReportSuccessfullySendedMessage, "Ok").ContinueWith((task) => Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => await staticNavigationPage.PopAsync())));
                        break;
                    case ReportResult.NotSaved:
                    case ReportResult.UploadError:
                        // Any other result value falls out of the switch with no message and
                        // leaves the page open.
                        Device.Device.Instance.Dialogs.ShowDialog(ReportUnsuccessfullySendedTitle, ReportUnsuccessfullySendedMessage);
                        break;
                }


            }
            else
            {
                ShowInvalidInputMessage(description, email, log, database);
            }
        }

        /// <summary>
        /// By default the input is valid when the log is attached or the description has
        /// non-whitespace text; email and database are ignored. For example, Log false with a
        /// description of "  " is invalid.
        /// </summary>
        protected virtual Boolean IsInputValid(String description, String email, Boolean log, Boolean database)
        {
            return log || !String.IsNullOrWhiteSpace(description);
        }

        protected abstract String InputNotValidTitle { get; }
        protected abstract String InputNotValidMessage { get; }

        /// <summary>
        /// Subclasses can override this to show field-specific feedback; the default shows one
        /// generic dialog.
        /// </summary>
        protected virtual void ShowInvalidInputMessage(String description, String email, Boolean log, Boolean database)
        {
            Device.Device.Instance.Dialogs.ShowDialog(this.InputNotValidTitle, this.InputNotValidMessage);
        }

        /// <summary>
        /// Leaving the page drops the report, since it now lives only in this instance.
        /// </summary>
        void CancelCommand_ExecuteCommand()
        {
            staticNavigationPage.PopAsync();
        }

        #endregion
    }
}
