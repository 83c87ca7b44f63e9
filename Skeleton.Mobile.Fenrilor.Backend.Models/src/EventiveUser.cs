namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// User signed in to the ticketing service; kept as JSON in the secure storage.
    /// </summary>
    public class EventiveUser
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string PhoneNumber { get; set; }
        public string Token { get; set; }
    }
}
