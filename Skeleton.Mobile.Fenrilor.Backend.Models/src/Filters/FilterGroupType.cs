namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    /// <summary>
    /// What a filter group filters; the names after IndependentSectionStreaming are other names
    /// of the groups above them.
    /// </summary>
    public enum FilterGroupType
    {
        Film,
        Event,
        IndependentSectionStreaming,
        Filmy = Film,
        FilmFilter = Film,
        PublicEvent = Event,
        PublicEvents = Event,
        Category = Event
    }
}
