using System;

using Newtonsoft.Json;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models
{
    /// <summary>
    /// Shape of the service's error reply; either field stays null if the reply omits it.
    /// </summary>
    public class Error {
        public string code { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Property names match the service's JSON keys as written, so renaming one silently stops it
    /// from being filled. The event property is named _event because event is a C# keyword, and
    /// JsonProperty maps it back to the event key. The DateTime fields are not nullable: a missing
    /// key leaves DateTime.MinValue, which callers cannot tell apart from a real date, and a JSON
    /// null throws during deserialization.
    /// </summary>
    public class MyTicket
    {
        /// <summary>
        /// Global id of the ticket. Unique id for each ticket,
        /// no matter what event or bucket it is from.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Event bucket of the ticket.
        /// </summary>
        public string event_bucket { get; set; }

        /// <summary>
        /// Tenant identifier in the form of a slug,
        /// e.g. sample_event_2020.
        /// </summary>
        public string tenant_slug { get; set; }

        /// <summary>
        /// Event bucket referenced by the event_bucket field.
        /// </summary>
        public Ticket_Bucket ticket_bucket { get; set; }

        /// <summary>
        /// Event on which the ticket is valid.
        /// </summary>
        [JsonProperty("event")]
        public Event _event { get; set; }

        /// <summary>
        /// Order ID of the order on which the ticket is part of.
        /// </summary>
        public string order { get; set; }

        /// <summary>
        /// If present, this value contains the local file path
        /// of the ticket's QR code image.
        /// </summary>
        public string qr_code_path { get; set; }

        /// <summary>
        /// Date and time when the ticket was created.
        /// </summary>
        public DateTime created_at { get; set; }

        /// <summary>
        /// Date and time when the ticket was used for the last time.
        /// </summary>
        public DateTime used_at { get; set; }

        /// <summary>
        /// Date and time when the ticket expires.
        /// </summary>
        public DateTime expires_at { get; set; }

        /// <summary>
        /// Date and time until which current booking is unlocked.
        /// </summary>
        public DateTime unlocked_until { get; set; }

        /// <summary>
        /// Whether a ticket is probably cancellable.
        /// </summary>
        public bool probably_customer_cancellable { get; set; }

        /// <summary>
        /// Whether a ticket is probably transferable.
        /// </summary>
        public bool probably_customer_transferable { get; set; }
    }

    /// <summary>
    /// The nullable price keeps "no price sent" (null) apart from a free ticket (0). Values are
    /// minor units, so 1250 in a euro event means 12.50.
    /// </summary>
    public class Ticket_Bucket
    {
        /// <summary>
        /// Event bucket ID.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Event bucket name.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Price of the ticket in minor units (e.g. pennies or cents)
        /// with respect to the currency of the event.
        /// </summary>
        public int? price { get; set; }
    }

    /// <summary>
    /// Like MyTicket, start_time and end_time default to DateTime.MinValue when absent, which is
    /// worth checking for undated events.
    /// </summary>
    public class Event
    {
        /// <summary>
        /// Event ID.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Contains the event bucket ID for this event.
        /// In the case of non-dated events, this is effectively
        /// the same as the id.
        /// </summary>
        public string event_bucket { get; set; }

        /// <summary>
        /// Global event name identifying the event in the
        /// customer area.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Global description for the event in the customer area.
        /// Might contain HTML and CSS-Styles.
        /// </summary>
        public string description { get; set; }

        /// <summary>
        /// Whether the event can (also or only) be fulfilled virtually, or not.
        /// </summary>
        public bool is_virtual { get; set; }

        /// <summary>
        /// Whether the event is dated (or undated, where time doesn't matter).
        /// </summary>
        public bool is_dated { get; set; }

        /// <summary>
        /// Date and time when the event will start.
        /// </summary>
        public DateTime start_time { get; set; }

        /// <summary>
        /// Date and time when the event will end.
        /// </summary>
        public DateTime end_time { get; set; }

        /// <summary>
        /// Images of the event.
        /// </summary>
        public Images images { get; set; }
    }

    /// <summary>
    /// Kept as a type so the event's images key still deserializes without errors.
    /// </summary>
    public class Images {
        /// <summary>
        /// With no properties, any JSON object read into Images yields an empty instance and its
        /// contents are dropped; a JSON null leaves the images property null.
        /// </summary>
        public Images() {
        }
    }
}
