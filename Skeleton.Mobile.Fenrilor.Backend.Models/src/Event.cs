/*
 * Holds one event's details and satisfies IEvent on top of FenrilorPrivateItem, with the calendar
 * and schedule flags fixed in code rather than stored.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Event : FenrilorPrivateItem, IEvent
    {
        public string Name { get; set; }
        public string Venue { get; set; }
        public string VenueNote { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The invitee count is kept as text, not as a number.
        /// </summary>
        public string NumberOfInvitees { get; set; }
        public string Reply { get; set; }

        public bool CanBeAddToCalendar => false;

        /// <summary>
        /// The setter discards any value, so this still reads true after being set to false.
        /// </summary>
        public bool IsInMySchedule { get => true; set { } }


    }
}
