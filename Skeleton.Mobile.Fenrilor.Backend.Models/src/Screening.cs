/*
 * One showing of a film or film package at a start time and venue, usable as a programme item and
 * as a ticketable item. Its links to the item and to the venue are not serialized and stay null
 * until set.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Screening : IFestivalProgramItem, ITicketable
    {
        public int Id { get; set; }
        public DateTime Start { get; set; }
        public int DurationMinutes { get; set; }
        public int? VenueId { get; set; }
        public int? TicketingId { get; set; }
        public string TicketingData { get; set; }

        /// <summary>
        /// The film or film package the screening belongs to; set when the data is loaded.
        /// </summary>
        [XmlIgnore]
        public FenrilorItem Event { get; set; }

        [XmlIgnore]
        public EventType EventType { get; set; }

        [XmlIgnore]
        public Venue VenueModel { get; set; }

        [XmlIgnore]
        public bool IsInMyProgram { get; set; }

        [XmlIgnore]
        public bool IsBought { get; set; }

        /// <summary>
        /// Null while Event is unset, because the null-conditional operator returns null instead of
        /// throwing.
        /// </summary>
        public string Title => this.Event?.MainTitle;
    }
}
