/*
 * Row pairing a DocumentUrl with a Guid and a Hash, keyed by a DocumentDataId that SQLite assigns.
 */
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    public class DocumentData
    {
        [PrimaryKey, AutoIncrement]
        public int DocumentDataId { get; set; }
        public string DocumentUrl { get; set; }
        public string Guid { get; set; }
        public string Hash { get; set; }
    }
}
