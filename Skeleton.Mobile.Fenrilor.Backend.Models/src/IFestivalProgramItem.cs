using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// An item placed in the programme table: a screening or a public event.
    /// </summary>
    public interface IFestivalProgramItem
    {
        DateTime Start { get; }
        int DurationMinutes { get; }
        string Title { get; }
        Venue VenueModel { get; }
    }
}
