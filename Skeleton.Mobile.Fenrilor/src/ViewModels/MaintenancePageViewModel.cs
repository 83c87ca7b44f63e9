/*
 * View model for the maintenance page. It is given a configuration factory and, on each load,
 * copies three WebServiceConfiguration objects from it. It exposes each object's list of services
 * and its current selection as bindable properties. Selections edited in the pickers stay in this
 * view model until SaveCommand writes them back to those same objects, logs an info record and
 * shows a toast. The log is read as bytes, decoded, split into records and listed in reverse
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService;
using Skeleton.Mobile.Framework.Data.WebRepositories.WebService.Models;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The testers' page: which web services the app, its notifications and its error reports use,
    /// and the app's log, newest record first. A choice takes effect when saved.
    /// </summary>
    public class MaintenancePageViewModel : CancellationViewModel
    {
        /// <summary>
        /// Supplied by the caller and read again on every load.
        /// </summary>
        private readonly AbsConfigurationFactory configuration;

        /// <summary>
        /// Held from load to save; saving assigns to these same objects, not to fresh ones from the
        /// factory.
        /// </summary>
        private WebServiceConfiguration appWebServiceConfiguration;
        private WebServiceConfiguration notificationWebServiceConfiguration;
        private WebServiceConfiguration errorReportWebServiceConfiguration;

        /// <summary>
        /// Picker selections, pending until SaveCommand copies them into the configurations.
        /// </summary>
        private WebServiceModel appWebService;
        private WebServiceModel notificationWebService;
        private WebServiceModel errorReportWebService;
        private List<string> logEntries;

        public MaintenancePageViewModel(AbsConfigurationFactory configuration)
        {
            this.configuration = configuration;
            // A plain synchronous Command, since saving only assigns values and does not await
            // anything.
            SaveCommand = new Command(SaveCommand_Execute);
        }

        /// <summary>
        /// Shows the stored choices, which the page may have left unsaved, and the log as it is now.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            // Must be set before the list notifications, because the list properties read these
            // fields; before the first load they are null.
            appWebServiceConfiguration = configuration.AppWebServiceConfiguration;
            notificationWebServiceConfiguration = configuration.NotificationServiceConfiguration;
            errorReportWebServiceConfiguration = configuration.ErrorReportWebServiceConfiguration;

            OnPropertyChanged(nameof(AppWebServiceList));
            OnPropertyChanged(nameof(NotificationWebServiceList));
            OnPropertyChanged(nameof(ErrorReportWebServiceList));
            // After the lists: a picker drops its selection when its list changes.
            AppWebService = appWebServiceConfiguration.SelectedWebService;
            NotificationWebService = notificationWebServiceConfiguration.SelectedWebService;
            ErrorReportWebService = errorReportWebServiceConfiguration.SelectedWebService;
            // Raised after the lists, since visibility depends on their counts.
            OnPropertyChanged(nameof(IsAppWebServiceVisible));
            OnPropertyChanged(nameof(IsNotificationWebServiceVisible));
            OnPropertyChanged(nameof(IsErrorReportWebServiceVisible));

            // Records are parted by an empty line.
            var log = Encoding.UTF8.GetString(await ErrorLog.Instance.LogToBinary());
            // Example: "A\n\nB\n\n\nC\n" splits into "A", "B" and "\nC\n", trims to A, B, C and
            // reverses to C, B, A; segments that are only whitespace are dropped by the length
            // test.
            LogEntries = log.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => x.Trim())
                            .Where(x => x.Length > 0)
                            .Reverse()
                            .ToList();

            return result;
        }

        public ICommand SaveCommand { get; private set; }

        private void SaveCommand_Execute(object obj)
        {
            // A picker with no selection leaves the stored choice as it was, instead of clearing
            // it.
            if (AppWebService != null)
                appWebServiceConfiguration.SelectedWebService = AppWebService;
            if (NotificationWebService != null)
                notificationWebServiceConfiguration.SelectedWebService = NotificationWebService;
            if (ErrorReportWebService != null)
                errorReportWebServiceConfiguration.SelectedWebService = ErrorReportWebService;

            // Not awaited; the record shows the picker values, so a null selection appears as an
            // empty URL even though the stored choice was kept.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.Info, $"App: {AppWebService?.URL}, notifications: {NotificationWebService?.URL}, error reports: {ErrorReportWebService?.URL}", "MaintenancePageViewModel - web services saved");
            ToastNotification.Notify("Maintenance_Saved".LocalizeResx());
        }

        #region Properties

        /// <summary>
        /// A picker is shown only when there is a choice to make.
        /// </summary>
        public bool IsAppWebServiceVisible => AppWebServiceList?.Count > 1;

        /// <summary>
        /// Null until the first load, and then IsAppWebServiceVisible is false, because a lifted
        /// comparison with null is false.
        /// </summary>
        public List<WebServiceModel> AppWebServiceList => appWebServiceConfiguration?.WebServices;

        public WebServiceModel AppWebService
        {
            get { return appWebService; }
            set
            {
                appWebService = value;
                OnPropertyChanged(nameof(AppWebService));
            }
        }

        /// <summary>
        /// With one service or none there is nothing to choose, so the picker stays hidden.
        /// </summary>
        public bool IsNotificationWebServiceVisible => NotificationWebServiceList?.Count > 1;

        public List<WebServiceModel> NotificationWebServiceList => notificationWebServiceConfiguration?.WebServices;

        public WebServiceModel NotificationWebService
        {
            get { return notificationWebService; }
            set
            {
                notificationWebService = value;
                OnPropertyChanged(nameof(NotificationWebService));
            }
        }

        public bool IsErrorReportWebServiceVisible => ErrorReportWebServiceList?.Count > 1;

        public List<WebServiceModel> ErrorReportWebServiceList => errorReportWebServiceConfiguration?.WebServices;

        public WebServiceModel ErrorReportWebService
        {
            get { return errorReportWebService; }
            set
            {
                errorReportWebService = value;
                OnPropertyChanged(nameof(ErrorReportWebService));
            }
        }

        /// <summary>
        /// Replaced as a whole only by LoadDataInternal; it is a snapshot taken at load time and
        /// does not follow later log records.
        /// </summary>
        public List<string> LogEntries
        {
            get { return logEntries; }
            private set
            {
                logEntries = value;
                OnPropertyChanged(nameof(LogEntries));
            }
        }

        #endregion
    }
}
