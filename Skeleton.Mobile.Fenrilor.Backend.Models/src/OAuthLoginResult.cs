namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// What a sign-in service gave: a token, or for Fenrilor the authorization code.
    /// </summary>
    public class OAuthLoginResult
    {
        /// <summary>
        /// The names are sent to the service as text.
        /// </summary>
        public enum ServiceType
        {
            Google,
            Facebook,
            Eventive,
            Fenrilor,
            Apple
        }

        public ServiceType CurrentServiceType { get; set; }
        public string Token { get; set; }
    }
}
