/*
 * Pairs a numeric identifier with a free-form role string, with no validation.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class AccountScreening
    {
        public int Id { get; set; }
        public string Role { get; set; } 
    }
}
