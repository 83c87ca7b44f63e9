using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    #region Header
    /// <summary>
    /// Eventive login result.
    /// </summary>
    public class EventiveLoginFenrilorWSResult
    {
        public string id { get; set; }

        public string token { get; set; }

        /// <summary>
        /// The service's event buckets; LoginUserWithFenrilorToken does not read this field.
        /// </summary>
        public IList<string> event_buckets { get; set; }

        public Details details { get; set; }

        /// <summary>
        /// When set, LoginUserWithFenrilorToken throws and does not build a user.
        /// </summary>
        public Error error { get; set; }
        #endregion
        public class Details
        {
            public string name { get; set; }

            public string email { get; set; }

            public bool sms_tickets_enabled { get; set; }

            public bool facebook_connected { get; set; }

            public string facebook_user_id { get; set; }

            public string fenrilor_person_id { get; set; }
        }

        public class Error
        {
            public string code { get; set; }

            public string message { get; set; }
        }
    }
}
