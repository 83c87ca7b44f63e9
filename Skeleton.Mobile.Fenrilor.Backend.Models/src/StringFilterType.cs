namespace Skeleton.Mobile.Fenrilor.Backend.Models {
  /// <summary>
  /// Values are implicit, FilmCountry 0 to Venue 4, so reordering renumbers them. The names after
  /// Venue are other names of the values above them.
  /// </summary>
  public enum StringFilterType {
    FilmCountry,
    FilmGenre,
    PublicEventType,
    PublicEventTag,
    Venue,
    Country = FilmCountry,
    Genre = FilmGenre,
    Type = PublicEventType,
    EventType = PublicEventType,
    Tag = PublicEventTag,
    EventTag = PublicEventTag,
    EventVenue = Venue,
  }
}
