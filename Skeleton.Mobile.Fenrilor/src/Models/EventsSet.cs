/*
 * Holds a set of events split into two lists, one for upcoming events and one for past events.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Models
{
    class EventsSet
    {
        public List<IEvent> UpcomingEvents { get; set; }

        public List<IEvent> PastEvents { get; set; }
    }
}
