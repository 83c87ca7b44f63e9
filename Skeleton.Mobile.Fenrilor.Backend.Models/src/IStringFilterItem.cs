namespace Skeleton.Mobile.Fenrilor.Backend.Models {
  /// <summary>
  /// Shared shape of every filter entry: shown name plus its match count.
  /// </summary>
  public interface IStringFilterItem {
    string DisplayName { get; set; }
    // The total number of items of tha type (without limitations)
    int ItemCount { get; set; }
  }
}
