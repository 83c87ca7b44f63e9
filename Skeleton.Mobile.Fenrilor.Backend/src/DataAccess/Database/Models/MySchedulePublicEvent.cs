/*
 * Row marking a public event by PublicEventId, with a bought flag and an optional UserId, under an
 * auto-incremented key.
 */
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    internal class MySchedulePublicEvent
    {
        [PrimaryKey, AutoIncrement]
        public int MySchedulePublicEventId { get; set; }
        public int PublicEventId { get; set; }
        public int? UserId { get; set; }
        public bool IsBought { get; set; }
    }
}
