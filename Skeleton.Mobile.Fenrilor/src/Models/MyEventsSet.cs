/*
 * Groups MyEvent items into upcoming and past lists; both stay null until assigned.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Models
{
    class MyEventsSet
    {
        public List<Backend.Models.MyEvent> UpcomingEvents { get; set; }

        public List<Backend.Models.MyEvent> PastEvents { get; set; }
    }
}
