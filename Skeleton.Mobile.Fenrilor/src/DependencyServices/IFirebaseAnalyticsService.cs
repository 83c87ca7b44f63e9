/*
 * Declares a Firebase Analytics wrapper for logging events, setting the user id and user
 * properties, and resetting collected data.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.DependencyServices
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        /// <summary>
        /// Logs an event with one name-value parameter.
        /// </summary>
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<string, string> parameters);
        void SetUserId(string userId);
        void SetUserProperty(string propertyName, string propertyValue);
        void ResetAnalyticsData();
    }
}
