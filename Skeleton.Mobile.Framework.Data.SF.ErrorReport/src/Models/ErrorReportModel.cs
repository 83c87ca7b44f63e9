/*
 * Holds one error report as it moves from detection to upload. The three constructors take the
 * message and app data from an Exception, a BaseException or a bare message, and the message form
 * leaves StackTrace null. ErrorMessage, StackTrace and AppID are fixed after construction, while
 * Comment, Email, BackupFile and Version can be filled in later, as SendReport does with
 * BackupFile.
 */
using Skeleton.Mobile.Framework.Error.Log;
using System;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    public class ErrorReportModel
    {
        public string ErrorMessage { get; private set; }
        public string StackTrace { get; private set; }
        public string AppID { get; private set; }
        public Log[] Logs { get; set; }
        public string Comment { get; set; }
        public string Email { get; set; }
        public byte[] BackupFile { get; set; }
        public string Version { get; set; }

        public ErrorReportModel(Exception e, string appId, string version)
        {
            ErrorMessage = e.Message;
            StackTrace = e.StackTrace;
            AppID = appId;
            Version = version;
        }

        public ErrorReportModel(BaseException e, string appId, string version)
        {
            ErrorMessage = e.Message;
            StackTrace = e.StackTrace;
            AppID = appId;
            Version = version;
        }

        public ErrorReportModel(string message, string appId, string version)
        {
            ErrorMessage = message;
            AppID = appId;
            Version = version;
        }
    }
}
