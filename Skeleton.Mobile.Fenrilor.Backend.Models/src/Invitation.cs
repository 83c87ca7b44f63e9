namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Invitation
    {
        /// <summary>
        /// HTML text of the letter.
        /// </summary>
        public string InvitationLetter { get; set; }
    }
}
