using System;

namespace Skeleton.Mobile.Framework.Data.Models.Notification
{
    /// <summary>
    /// A message for the device downloaded from the notification service; its content is JSON.
    /// </summary>
    public class JsonNotification
    {
        public int? Id { get; set; }

        public string JsonContent { get; set; }

        public DateTime? Sent { get; set; }
    }
}
