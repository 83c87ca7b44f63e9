/*
 * Event data carrying the venue filter entry picked from a filter list, fixed once at
 * construction.
 */
using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models.Events
{
    public class VenueChangedEventArgs : EventArgs
    {
        private VenueFilterItem selectedVenue;

        public VenueChangedEventArgs(VenueFilterItem selectedVenue)
        {
            this.selectedVenue = selectedVenue;
        }

        public VenueFilterItem SelectedVenue => selectedVenue;
    }
}
