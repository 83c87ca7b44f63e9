using System;
using System.Text;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Error.Log
{
    /// <summary>
    /// The app's log: every record goes to the log file and to the platform's debug log. The Add*
    /// methods can be awaited, the Start* twins are fired and forgotten.
    /// </summary>
    public class ErrorLog : Log
    {
        private static ErrorLog instance;

        private ErrorLog()
            : base("ErrorLog.txt")
        {
        }

        public static ErrorLog Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ErrorLog();
                }

                return instance;
            }
        }

        #region Records

        /// <summary>
        /// Adds a record.
        /// </summary>
        /// <param name="type">Kind of the record.</param>
        /// <param name="data">Data of the record.</param>
        /// <param name="methodName">Where the record comes from.</param>
        /// <param name="message">What happened.</param>
        /// <param name="addStackTrace">The record also carries the current stack trace.</param>
        public Task AddRecord(ErrorTypes type, string data, string methodName = "", string message = "", bool addStackTrace = true)
        {
            // The stack trace is taken before the first await, while the caller is still on it.
            return this.AddRecordInternal(type, data, methodName, message, addStackTrace ? Device.Device.Instance.StackTrace : null);
        }

        public Task AddRecord(ErrorTypes type, string data, bool addStackTrace)
        {
            return this.AddRecord(type, data, string.Empty, string.Empty, addStackTrace);
        }

        public Task AddRecord(ErrorTypes type, string data, string methodName, bool addStackTrace)
        {
            return this.AddRecord(type, data, methodName, string.Empty, addStackTrace);
        }

        public void StartAddRecord(ErrorTypes type, string data, string methodName = "", string message = "", bool addStackTrace = true)
        {
            this.AddRecord(type, data, methodName, message, addStackTrace);
        }

        public void StartAddRecord(ErrorTypes type, string data, bool addStackTrace)
        {
            this.AddRecord(type, data, addStackTrace);
        }

        public void StartAddRecord(ErrorTypes type, string data, string methodName, bool addStackTrace)
        {
            this.AddRecord(type, data, methodName, addStackTrace);
        }

        /// <summary>
        /// Adds a record of an exception with its inner exceptions.
        /// </summary>
        /// <param name="isError">False for an exception that is expected and handled; it is kept as a warning.</param>
        public Task AddExceptionRecord(bool isError, Exception exception)
        {
            return this.AddExceptionRecord(isError, exception.GetType().FullName, exception.ToString(), exception.Message);
        }

        /// <summary>
        /// Adds a record of an exception given by its parts, e.g. one loaded from an earlier run.
        /// </summary>
        public Task AddExceptionRecord(bool isError, string title, string stackTrace, string message)
        {
            return this.AddRecordInternal(isError ? ErrorTypes.Exception : ErrorTypes.Warning, title, string.Empty, message, stackTrace);
        }

        public void StartAddExceptionRecord(bool isError, Exception exception)
        {
            this.AddExceptionRecord(isError, exception);
        }

        public void StartAddExceptionRecord(bool isError, string title, Exception exception)
        {
            this.AddExceptionRecord(isError, title, exception.ToString(), exception.Message);
        }

        public void StartAddExceptionRecord(bool isError, string title, string stackTrace, string message)
        {
            this.AddExceptionRecord(isError, title, stackTrace, message);
        }

        #endregion

        #region Application life cycle

        public Task AppStarted()
        {
            return this.AddRecord(ErrorTypes.Event, "Application started", false);
        }

        public Task AppGoToBackground()
        {
            return this.AddRecord(ErrorTypes.Event, "Application went to background", false);
        }

        public Task AppGoToForegroud()
        {
            return this.AddRecord(ErrorTypes.Event, "Application came to foreground", false);
        }

        /// <summary>
        /// Records the screen the user is on.
        /// </summary>
        public Task OnPageChanged(string pageName)
        {
            return this.AddRecord(ErrorTypes.Event, "Page - " + pageName, false);
        }

        #endregion

        private async Task AddRecordInternal(ErrorTypes type, string data, string methodName, string message, string stackTrace)
        {
            StringBuilder record = new StringBuilder();
            record.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ').Append(type);
            AppendLine(record, "Data", data);
            AppendLine(record, "Method", methodName);
            AppendLine(record, "Message", message);
            AppendLine(record, "StackTrace", stackTrace);

            try
            {
                Device.Device.Instance.DebugLog.AddRecord(type.ToString(), data ?? string.Empty, methodName ?? string.Empty, message ?? string.Empty);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Debug log not written: " + ex.Message);
            }

            await this.WriteRecord(record.ToString());
        }

        private static void AppendLine(StringBuilder record, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                record.Append('\n').Append(name).Append(": ").Append(value.TrimEnd());
            }
        }
    }
}
