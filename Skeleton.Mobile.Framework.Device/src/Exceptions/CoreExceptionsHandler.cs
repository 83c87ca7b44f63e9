/*
 * Classifies an exception as a network failure when it, or any exception down its InnerException
 * chain, matches one of the listed types. The is checks also match subclasses. The argument must
 * not be null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace Skeleton.Mobile.Framework.Device.Exceptions
{
    public class CoreExceptionsHandler
    {
        public virtual bool ExceptionIsNetworkNotAvailable(Exception ex)
        {
            var isNetworkEx = (ex is WebException) || (ex is ConnectionLostError) || (ex is HttpRequestException) || (ex is TimeoutException) || (ex is OperationCanceledException) || ex is NetworkConnectionError || ex is IOException || ex is HttpRequestException;
            if (!isNetworkEx && ex.InnerException != null)
            {
                isNetworkEx = ExceptionIsNetworkNotAvailable(ex.InnerException);
            }

            return isNetworkEx;
        }
    }
}
