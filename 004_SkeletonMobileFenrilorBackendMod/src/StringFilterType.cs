namespace Skeleton.Mobile.Fenrilor.Backend.Models {
  /// <summary>
  /// Values are implicit, FilmCountry 0 to Venue 4, so reordering renumbers them.
  /// </summary>
  public enum StringFilterType {
    FilmCountry,
    FilmGenre,
    PublicEventType,
    PublicEventTag,
    Venue,
  }
}
