/*
 * Exception for network failures that can carry an HTTP status code; only the message-and-code
 * constructor sets StatusCode, others leave zero.
 */
using System;
using System.Net;

namespace Skeleton.Mobile.Framework.Device.Exceptions
{
    public class NetworkConnectionError : Exception
    {
        /// <summary>
        /// Uses a fixed message, so the useful detail is in the inner exception.
        /// </summary>
        public NetworkConnectionError(Exception ex) : base("viz inner exception", ex)
        {

        }

        public NetworkConnectionError(string message) : base(message)
        {

        }

        public NetworkConnectionError(string message, HttpStatusCode code) : base(message)
        {
            StatusCode = code;
        }

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>The status code.</value>
		public HttpStatusCode StatusCode
        {
            get;
            private set;
        }

    }
}
