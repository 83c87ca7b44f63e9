/*
 * Holds the signed-in user's data as read from the account data file: identity fields, a photo
 * reference and permissions, plus lists of badges, hotel stays, menu entries, own events,
 * meetings, transfers, travels and people present. Each list is left null by the class itself.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Root of the signed-in user's data file (Fenrilor_accounts_serialized_&lt;lang&gt;.xml).
    /// </summary>
    public class Account
    {
        public int Id { get; set; }
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string TicketingBadgeID { get; set; }
        /// <summary>
        /// A URL with a hash here, while User.Photo holds the picture as bytes.
        /// </summary>
        public Document Photo { get; set; }
        public Permissions Permissions { get; set; }
        public List<Badge> Badges { get; set; }
        public List<HotelStay> HotelStays { get; set; }
        public Invitation Invitation { get; set; }
        public List<MenuItemData> MenuItems { get; set; }
        public List<MyEvent> MyEvents { get; set; }
        public List<Meeting> Meetings { get; set; }
        public List<Transfer> Transfers { get; set; }
        public List<Travel> Travels { get; set; }
        public List<PersonHere> WhoIsHere { get; set; }
    }
}
