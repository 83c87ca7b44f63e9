/*
 * Copies an exception into a plain object with a parameterless constructor and public setters, so
 * XmlSerializer can write and read it; inner exceptions become a nested chain.
 */
using System;

namespace Skeleton.Mobile.Framework.Error.Log
{
    /// <summary>
    /// Stored form of an exception, kept by <see cref="FatalErrorLog"/> until the next start.
    /// </summary>
    public class BaseException
    {
        public BaseException()
        {
        }

        public BaseException(Exception exception)
        {
            this.Type = exception.GetType().FullName;
            this.Message = exception.Message;
            this.StackTrace = exception.StackTrace;
            // The time is taken when the copy is made, not when the exception was thrown.
            this.TimeStamp = DateTime.Now;

            if (exception.InnerException != null)
            {
                // Recursion copies the whole inner chain, which LoadInnerException later walks.
                this.InnerException = new BaseException(exception.InnerException);
            }
        }

        public string Type { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public DateTime TimeStamp { get; set; }

        public BaseException InnerException { get; set; }
    }
}
