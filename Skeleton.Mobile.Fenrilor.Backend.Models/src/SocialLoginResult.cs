namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Result of a sign-in through Facebook, Google or Apple on the device.
    /// </summary>
    public class SocialLoginResult
    {
        public bool Success { get; set; }
        public bool Cancelled { get; set; }
        public string AuthToken { get; set; }
        public string Id { get; set; }
        public string Error { get; set; }
    }
}
