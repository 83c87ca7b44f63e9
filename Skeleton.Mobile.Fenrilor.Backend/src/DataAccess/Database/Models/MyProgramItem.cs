/*
 * Programme row for one screening, with an event id and EventType, a bought flag and a UserId that
 * may be null; SQLite assigns MyProgramItemId.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    internal class MyProgramItem
    {
        [PrimaryKey, AutoIncrement]
        public int MyProgramItemId { get; set; }
        public int ScreeningId { get; set; }
        public int? UserId { get; set; }
        public int EventId { get; set; }
        public EventType EventType { get; set; }
        public bool IsBought { get; set; }
    }
}
