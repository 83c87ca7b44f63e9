/*
 * Lets callers read and write event details without knowing the concrete class; implementers
 * decide how the calendar and schedule flags behave.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public interface IEvent
    {
        int Id { get; set; }
        string Name { get; set; }
        /// <summary>
        /// Read-only here, so code holding only an IEvent cannot change the venue.
        /// </summary>
        string Venue { get; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string ShortDescription { get; set; }
        string Description { get; set; }

        bool CanBeAddToCalendar { get; }

        bool IsInMySchedule { get; set; }
    }
}
