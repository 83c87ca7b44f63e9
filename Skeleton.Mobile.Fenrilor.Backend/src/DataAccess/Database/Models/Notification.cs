/*
 * Stored notification with title, message, sound, vibration, channel and FireDateTime, tied to an
 * entity by EntityId. EventType here is a plain int, unlike the EventType enum used on
 * MyProgramItem.
 */
using SQLite;
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    public class Notification
    {
        [PrimaryKey, AutoIncrement]
        public int NotificationId { get; set; }
        public int EntityId { get; set; }
        public int EventType { get; set; }
        public string MessageType { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string Sound { get; set; }
        public bool Vibrate { get; set; }
        public DateTime FireDateTime { get; set; }
        public string ChannelId { get; set; }
    }
}
