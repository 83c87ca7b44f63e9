/*
 * Note text tied to an entity through EntityId and NoteType, keyed by an auto-incremented NoteId.
 */
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    internal class Note
    {
        [PrimaryKey, AutoIncrement]
        public int NoteId { get; set; }
        public int EntityId { get; set; }
        public NoteType NoteType { get; set; }
        public string Text { get; set; }
    }
}
