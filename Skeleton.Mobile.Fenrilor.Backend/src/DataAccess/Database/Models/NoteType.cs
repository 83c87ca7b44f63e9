/*
 * Enumerates four note kinds; values run 0 to 3 in declared order.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models
{
    public enum NoteType
    {
        Travel,
        Transfer,
        HotelStay,
        Meeting,
    }
}
