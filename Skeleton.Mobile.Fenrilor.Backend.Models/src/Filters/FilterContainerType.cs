namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    /// <summary>
    /// What a filter container offers; the names after Captioning are other names of the
    /// containers above them.
    /// </summary>
    public enum FilterContainerType
    {
        Section,
        IndependentSectionStreaming,
        Programme,
        Category,
        Venue,
        Country,
        Genre,
        LanguageVersion,
        Captioning,
        ListInt = Section,
        Sekce = Section,
        ListString = Category,
        PublicEvents = Category,
        Zeme = Country,
        Zanry = Genre
    }
}
