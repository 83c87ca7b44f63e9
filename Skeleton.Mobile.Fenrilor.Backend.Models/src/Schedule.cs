/*
 * Holds the festival's public data as read from the file: the stored settings block, sections,
 * categories, venues, films, film packages, public events, filter groups, menu entries and
 * ticketing types.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Root of the festival's public data file (Fenrilor_serialized_&lt;lang&gt;.xml).
    /// </summary>
    public class Schedule
    {
        public XMLConfiguration Configuration { get; set; }

        /// <summary>
        /// Built from Configuration when the data is loaded.
        /// </summary>
        [XmlIgnore]
        public Configuration ConfigurationData { get; set; }

        public List<Section> Sections { get; set; }
        public List<Category> Categories { get; set; }
        public List<Venue> Venues { get; set; }
        public List<Film> Films { get; set; }
        public List<FilmPackage> FilmPackages { get; set; }
        public List<PublicEvent> PublicEvents { get; set; }
        public List<Filters.FilterGroup> Filters { get; set; }
        public List<MenuItemData> MenuItems { get; set; }

        /// <summary>
        /// Each XmlArrayItem maps an element to one concrete ticketing type; a new AbsTicketingType
        /// subclass must be listed here as well, or XmlSerializer cannot read it into this list.
        /// </summary>
        [XmlArrayItem(typeof(SmartTicketingType))]
        [XmlArrayItem(typeof(EventiveTicketingType))]
        [XmlArrayItem(typeof(LinkTicketingType))]
        public List<AbsTicketingType> Ticketings { get; set; }
    }
}
