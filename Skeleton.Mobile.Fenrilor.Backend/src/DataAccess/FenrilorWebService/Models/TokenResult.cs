/*
 * Target for the token endpoint's JSON; the property names mirror the response's snake_case keys
 * so Newtonsoft.Json binds them without attributes.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.FenrilorWebService.Models
{
    public class TokenResult
    {
        public string access_token { get; set; }
        public int expires_in { get; set; }
        public int refresh_expires_in { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public string id_token { get; set; }
        public int notbeforepolicy { get; set; }
        public string session_state { get; set; }
        public string scope { get; set; }
    }
}
