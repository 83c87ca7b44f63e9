namespace Skeleton.Mobile.Framework.Data.Interfaces
{
    /// <summary>
    /// Settings of the framework that each application gives.
    /// </summary>
    public interface IConfig
    {
        bool DateLogoutInUTC { get; }

        /// <summary>
        /// Notification service through its web API (REST) instead of SOAP.
        /// </summary>
        bool UseNotificationWebApi { get; }
    }
}
