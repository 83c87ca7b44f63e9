using System;
using System.Security;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;

namespace Skeleton.Mobile.Framework.Data.WebRepositories.WebService
{
    /// <summary>
    /// Checks the error a web service returned.
    /// </summary>
    public class ResultValidations
    {
        /// <summary>
        /// The exception to throw for the service's error, or null when there was none.
        /// </summary>
        /// <param name="exception">Error returned by the service.</param>
        /// <param name="loginRequired">The call needs a login, so a refused verification means the user is logged out.</param>
        public virtual Exception CheckWebServiceResult(Exception exception, bool loginRequired)
        {
            if (loginRequired && exception is VerificationException)
            {
                return new UserLoggedOutException();
            }

            return exception;
        }
    }
}
