/*
 * Deserialization target for the response read by EventiveWebRepository.LoginUser. It holds id and
 * token at the top level, profile fields under details, and a code and message pair under error,
 * which LoginUser turns into a ValidationException. Of the details, LoginUser reads only name,
 * email and phone_number.
 */
namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    #region Header
    /// <summary>
    /// Eventive login result.
    /// </summary>
    public class EventiveLoginWSResult
    {
        public string id { get; set; }

        public string token { get; set; }

        public Details details { get; set; }

        public Error error { get; set; }
        #endregion
        public class Details
        {
            public string name { get; set; }

            public string email { get; set; }

            public string phone_number { get; set; }

            public string mailing_address { get; set; }

            public bool sms_tickets_enabled { get; set; }

            public string payment_method_summary { get; set; }

            public bool facebook_connected { get; set; }

            public string facebook_user_id { get; set; }
        }

        public class Error
        {
            public string code { get; set; }

            public string message { get; set; }
        }
    }
}
