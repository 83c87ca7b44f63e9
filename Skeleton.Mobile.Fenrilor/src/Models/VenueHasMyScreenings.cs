/*
 * A mutable pair of a venue and a boolean flag.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.Models
{
    class VenueHasMyScreenings
    {
        public Venue Venue { get; set; }

        public bool HasMyScreenings { get; set; }
    }
}
