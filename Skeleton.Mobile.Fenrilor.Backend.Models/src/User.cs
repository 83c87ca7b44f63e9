/*
 * The signed-in user in the shape the app uses, with the photo as bytes.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// The signed-in user, built from the account data.
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string Lastname { get; set; }
        /// <summary>
        /// Trimmed, so FirstName "Jan" with a null Lastname gives "Jan", not "Jan ".
        /// </summary>
        public string DisplayName => $"{this.FirstName} {this.Lastname}".Trim();
        public byte[] Photo { get; set; }
        public string TicketingBadgeID { get; set; }
        public Permissions Permissions { get; set; }
    }
}
