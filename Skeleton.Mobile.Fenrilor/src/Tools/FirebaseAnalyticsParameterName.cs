/*
 * Parameter names attached to analytics events, held as constants so each event that reports the
 * same kind of value uses the same key.
 */
namespace Skeleton.Mobile.Fenrilor.Tools
{
    /// <summary>
    /// Parameter names sent with the analytics events.
    /// </summary>
    public static class FirebaseAnalyticsParameterName
    {
        public const string ItemId = "item_id";
        public const string ItemName = "item_name";
        public const string ItemType = "item_type";
        public const string LoginType = "login_type";
        public const string ModuleType = "module_type";
        public const string NotificationType = "notification_type";
        public const string Origin = "origin";
    }
}
