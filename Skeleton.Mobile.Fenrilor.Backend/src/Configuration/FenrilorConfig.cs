/*
 * Implements IConfig with fixed answers: logout dates in UTC, and the notification web API turned
 * off.
 */
using Skeleton.Mobile.Framework.Data.Interfaces;

namespace Skeleton.Mobile.Fenrilor.Backend.Configuration
{
    public class FenrilorConfig : IConfig
    {
        public const string ApplicationId = "Fenrilor";

        public FenrilorConfig()
        {
        }

        public bool DateLogoutInUTC => true;

        public bool UseNotificationWebApi => false;
    }
}
