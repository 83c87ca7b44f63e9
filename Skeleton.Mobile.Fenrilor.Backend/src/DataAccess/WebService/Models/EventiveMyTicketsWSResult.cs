/*
 * Deserialization target for the response read by EventiveWebRepository.GetMyTickets: either an
 * array of tickets or an error with a code and message. GetMyTickets reads only each ticket's id
 * and its event's id and name. The DateTime fields are not nullable, so an absent value leaves
 * DateTime.MinValue. Images declares no members, so Json.NET ignores whatever the service sends
 * inside it.
 */
using System;
using Newtonsoft.Json;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    #region Header
    /// <summary>
    /// Eventive my tickets result.
    /// </summary>
    internal class EventiveMyTicketsWSResult
    {
        public MyTicket[] tickets { get; set; }

        public Error error { get; set; }
        #endregion

        public class MyTicket
        {
            public string id { get; set; }

            public string event_bucket { get; set; }

            public string tenant_slug { get; set; }

            public Ticket_Bucket ticket_bucket { get; set; }

            /// <summary>
            /// The JSON member is named event, which is a C# keyword, so JsonProperty maps it onto
            /// _event; renaming the attribute value would leave _event null and make GetMyTickets
            /// fail.
            /// </summary>
            [JsonProperty("event")]
            public Event _event { get; set; }

            public string order { get; set; }

            public string qr_code_path { get; set; }

            public DateTime created_at { get; set; }

            public DateTime used_at { get; set; }

            public DateTime expires_at { get; set; }

            public DateTime unlocked_until { get; set; }

            public bool probably_customer_cancellable { get; set; }

            public bool probably_customer_transferable { get; set; }
        }

        public class Ticket_Bucket
        {
            public string id { get; set; }

            public string name { get; set; }

            public int? price { get; set; }
        }

        public class Event
        {
            public string id { get; set; }

            public string event_bucket { get; set; }

            public string name { get; set; }

            public string description { get; set; }

            public bool is_virtual { get; set; }

            public bool is_dated { get; set; }

            public DateTime start_time { get; set; }

            public DateTime end_time { get; set; }

            public Images images { get; set; }
        }

        public class Images
        {
        }

        public class Error
        {
            public string code { get; set; }

            public string message { get; set; }
        }
    }
}
