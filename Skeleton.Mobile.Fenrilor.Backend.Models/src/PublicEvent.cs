/*
 * Describes a public festival event so that it can serve as a programme item, a ticketable item
 * and an IEvent. Fields without XmlIgnore come from the file; the XmlIgnore ones hold links and
 * flags set at run time. The IEvent members only rename existing fields, so writing Name or
 * ShortDescription changes MainTitle or DescriptionShort.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class PublicEvent : IFestivalProgramItem, ITicketable, IEvent
    {
        public int Id { get; set; }
        public int SystemId { get; set; }
        public string MainTitle { get; set; }
        public string Description { get; set; }
        public string DescriptionShort { get; set; }
        public List<Document> Photos { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int DurationMinutes { get; set; }
        public List<string> Categories { get; set; }
        public List<string> Tags { get; set; }
        public List<string> Types { get; set; }
        /// <summary>
        /// Venue as display text.
        /// </summary>
        public string Venue { get; set; }
        public int? VenueId { get; set; }
        public int? TicketingId { get; set; }
        public string TicketingData { get; set; }

        /// <summary>
        /// Not serialized and null until set, unlike Categories, which holds the category names
        /// read from the file.
        /// </summary>
        [XmlIgnore]
        public List<Category> CategoriesData { get; set; }

        [XmlIgnore]
        public Venue VenueModel { get; set; }

        [XmlIgnore]
        public bool IsInMyProgram { get; set; }

        [XmlIgnore]
        public bool IsBought { get; set; }

        /// <summary>
        /// Get-only, and XmlSerializer writes only read/write public properties, so this never
        /// reaches the file.
        /// </summary>
        public string Title => this.MainTitle;

        #region IEvent

        [XmlIgnore]
        public string Name
        {
            get => this.MainTitle;
            set => this.MainTitle = value;
        }

        [XmlIgnore]
        public string ShortDescription
        {
            get => this.DescriptionShort;
            set => this.DescriptionShort = value;
        }

        /// <summary>
        /// Fixed at true, so a public event may always be added to the calendar.
        /// </summary>
        public bool CanBeAddToCalendar => true;

        /// <summary>
        /// Shares its storage with IsInMyProgram; setting either one changes both.
        /// </summary>
        [XmlIgnore]
        public bool IsInMySchedule
        {
            get => this.IsInMyProgram;
            set => this.IsInMyProgram = value;
        }

        #endregion
    }
}
