using System;

namespace Skeleton.Mobile.Framework.Data.Models.Exceptions
{
    /// <summary>
    /// The server answered 503; the message is the body of the reply.
    /// </summary>
    public class ServiceUnavailableException : Exception
    {
        public ServiceUnavailableException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The server answered 500; the message is the body of the reply.
    /// </summary>
    public class InternalServerErrorException : Exception
    {
        public InternalServerErrorException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The user's login is no longer valid.
    /// </summary>
    public class UserLoggedOutException : Exception
    {
        public UserLoggedOutException()
            : base("User is logged out")
        {
        }
    }

    public class BluetoothException : Exception
    {
        public BluetoothException(string message)
            : base(message)
        {
        }
    }
}
