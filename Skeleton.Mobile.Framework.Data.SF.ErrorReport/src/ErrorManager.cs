/*
 * Finds error reports and uploads them to a SOAP error service. CheckFatalError turns a crash
 * saved by FatalErrorLog into an ErrorReportModel, preferring a saved exception over a saved
 * message. SendReport first asks the service for its size budget through GetMaxSize, then spends
 * that budget on the optional database file and the logs, fills a ReportInput with device data and
 * hands it to SendReportInternal. Each service call builds a fresh SkeletonErrorsWebRepository
 * from the configuration's selected web service, and failures go to HandleException and become
 * null or a ReportResult rather than being thrown.
 */
using Skeleton.Mobile.Framework.Data.Configuration;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport
{
    /// <summary>
    /// Outcome of SendReport: Success when the service returned an ID, NotSaved when it answered
    /// without one, UploadError when the budget could not be read or the upload threw.
    /// </summary>
    public enum ReportResult
    {
        Success = 0, NotSaved, UploadError
    }

    public class ErrorManager : AbsManager
    {
        #region Public methods 

        public virtual ErrorReportModel CheckFatalError(string appId, string appVersion)
        {
            ErrorReportModel report;
            try
            {
                var adHocError = FatalErrorLog.Instance.LoadError();
                var adHocException = FatalErrorLog.Instance.LoadException();
                // A saved exception wins over a saved message; its details and those of its inner
                // exceptions are also written to ErrorLog.
                if (adHocException != null)
                {
                    ErrorLog.Instance.StartAddRecord(ErrorTypes.Fatal, "Byla načtena uložená neošetřená výjimky (viz následující záznam)", false);
                    ErrorLog.Instance.StartAddExceptionRecord(true, $"TimeStamp - {adHocException.TimeStamp}", adHocException.StackTrace, adHocException.Message);
                    report = new ErrorReportModel(adHocException, appId, appVersion);

                    foreach (var inner in FatalErrorLog.Instance.LoadInnerException(null, 1))
                    {
                        ErrorLog.Instance.StartAddExceptionRecord(true, $"TimeStamp - {inner.TimeStamp}", inner.StackTrace, inner.Message);
                    }
                }
                else if (!string.IsNullOrEmpty(adHocError))
                {
                    report = new ErrorReportModel(adHocError, appId, appVersion);
                }
                else
                {
                    report = null;
                }

            }
            catch (Exception ex)
            {
                // Blocks on the async handler because this method is synchronous; any failure
                // while loading yields no report.
                HandleException(ex, true).Wait();
                report = null;
            }

            return report;
        }

        public async Task<ReportResult> SendReport(ErrorReportModel error, string databaseName, AbsConfigurationFactory configuration, CancellationToken token, bool isInternal = false, params Log[] logs)
        {
            int? maxSize = await GetMaxSize(configuration.ErrorReportWebServiceConfiguration, token);

            // Without a budget from the service nothing is sent and UploadError is returned.
            if (maxSize.HasValue)
            {
                if (!string.IsNullOrEmpty(databaseName))
                {
                    error.BackupFile = await Device.Device.Instance.SQLiteManager.LoadDatabaseFile(databaseName);
                    // A database file larger than the whole budget is dropped; otherwise its
                    // length is subtracted, so maxSize stays zero or more. E.g. a budget of 100000
                    // and a 40000-byte file leave 60000 for the logs.
                    if (error.BackupFile != null && error.BackupFile.Length > maxSize.Value)
                        error.BackupFile = null;
                    if (error.BackupFile != null)
                        maxSize -= error.BackupFile.Length;
                }

                FileInfo[] files = null;

                // The logs share whatever budget remains after the database file.
                if (logs != null && logs.Length > 0)
                {
                    files = await PrepareLogs(logs, maxSize.Value);
                }

                // OSName and OSVersion each carry an extra labelled line, the device type and the
                // app version, and CPU, OSEdition and SPVersion are sent empty.
                var report = new ReportInput()
                {
                    AvailableMemory = GetAvailableMemory(),
                    OSName = GetOSName() + "\r\nZařízení: " + GetDeviceType(),
                    OSVersion = GetOSVersion() + "\r\nVerze aplikace: " + error.Version,
                    TotalMemory = GetTotalMemory(),
                    ID_APLIKACE = error.AppID,
                    Error = error.ErrorMessage,
                    StackTrace = error.StackTrace,
                    Comment = error.Comment,
                    Email = error.Email,
                    BackupData = error.BackupFile,
                    CPU = string.Empty,
                    OSEdition = string.Empty,
                    SPVersion = string.Empty,
                    IsHidden = isInternal
                };

                if (files != null && files.Length > 0)
                {
                    report.Logs = files;
                }

                return await SendReportInternal(report, configuration.ErrorReportWebServiceConfiguration, token);
            }
            else
            {
                return ReportResult.UploadError;
            }
        }

        protected async Task<int?> GetMaxSize(Framework.Data.WebRepositories.WebService.WebServiceConfiguration configuration, CancellationToken token)
        {
            SkeletonErrorsWebRepository webService = GetSkeletonErrorsWebRepository(configuration);

            try
            {
                WSSettings settings = await webService.GetSettings(token);
                // Budget = MaxRequestSize minus RequestExpense percent of it, times 1024; e.g.
                // 4096 and 25 give (4096 - 1024) * 1024 = 3145728, which is later compared against
                // byte lengths. Null means no settings or a failed call.
                if (settings != null)
                    return (settings.MaxRequestSize - (int)(settings.MaxRequestSize * (settings.RequestExpense / 100.0))) * 1024;
                else
                    return null;
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return null;
            }
        }

        #endregion

        #region Private methods

        private async Task<ReportResult> SendReportInternal(ReportInput error, Framework.Data.WebRepositories.WebService.WebServiceConfiguration configuration, CancellationToken token)
        {
            SkeletonErrorsWebRepository webService = GetSkeletonErrorsWebRepository(configuration);

            try
            {
                ReportOutput result = await webService.SendReport(error, token);

                // Success needs both a result and a non-null ID.
                return result != null && result.ID != null ? ReportResult.Success : ReportResult.NotSaved;
            }
            catch (Exception ex)
            {
                await HandleException(ex, true);
                return ReportResult.UploadError;
            }
        }

        private async Task<FileInfo[]> PrepareLogs(Log[] logs, int maxSize)
        {
            // Each slot gets an equal share, and null entries still count: a budget of 60000 over
            // three logs gives 20000 each even if one of them is null.
            int logSize = maxSize / logs.Length;

            List<FileInfo> output = new List<FileInfo>();

            for (int i = 0; i < logs.Length; i++)
            {
                if (logs[i] != null)
                {
                    // Logs over their share are shrunk in place with ResizeLog before being
                    // converted to bytes.
                    if (logs[i].Length > logSize)
                    {
                        await logs[i].ResizeLog(logSize);
                    }

                    output.Add(new FileInfo()
                    {
                        Nazev = logs[i].LogName,
                        Data = await logs[i].LogToBinary()
                    });
                }
            }

            // Null rather than an empty array when no log was usable, so report.Logs stays unset.
            if (output.Count > 0)
            {
                return output.ToArray();
            }
            else
            {
                return null;
            }
        }

        private string GetOSName()
        {
            return Device.Device.Instance.CurrentDeviceManager.OS;
        }

        private string GetOSVersion()
        {
            return Device.Device.Instance.CurrentDeviceManager.OSVersion;
        }

        private string GetDeviceType()
        {
            return Device.Device.Instance.CurrentDeviceManager.DeviceType;
        }

        private ulong GetAvailableMemory()
        {
            return Device.Device.Instance.CurrentDeviceManager.AvailableMemory;
        }

        private ulong GetTotalMemory()
        {
            return Device.Device.Instance.CurrentDeviceManager.TotalMemory;
        }

        /// <summary>
        /// A new repository per call, pointed at the configuration's selected web service URL and
        /// XML namespace.
        /// </summary>
        private SkeletonErrorsWebRepository GetSkeletonErrorsWebRepository(Framework.Data.WebRepositories.WebService.WebServiceConfiguration configuration)
        {
            return new SkeletonErrorsWebRepository(configuration.SelectedWebService.URL, configuration.SelectedWebService.XmlNamespace);
        }

        #endregion
    }
}
