/*
 * Exception for a lost connection, built on WebException; one constructor defaults to
 * ConnectFailure status, the other keeps a cause as inner exception.
 */
using System;
using System.Net;

namespace Skeleton.Mobile.Framework.Device.Exceptions
{
	/// <summary>
	/// Connection lost.
	/// </summary>
	public class ConnectionLostError : WebException
    {   
        public ConnectionLostError(string message = "Connection lost", WebExceptionStatus status = WebExceptionStatus.ConnectFailure) : base(message, status)
		{
        }

        public ConnectionLostError(Exception ex, string message = "Connection lost") : base(message, ex)
        {
        }
	}
}
