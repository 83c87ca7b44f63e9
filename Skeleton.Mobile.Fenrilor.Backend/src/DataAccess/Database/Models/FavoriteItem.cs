/*
 * Favourite row with three nullable ids for a film, a film package or a public event, under an
 * auto-incremented key.
 */
using SQLite;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    public class FavoriteItem
    {
        [PrimaryKey, AutoIncrement]
        public int FavoriteItemId { get; set; }
        public int? FilmId { get; set; }
        public int? FilmPackageId { get; set; }
        public int? PublicEventId { get; set; }
    }
}
