namespace Skeleton.Mobile.Fenrilor.Backend.Models {
    /// <summary>
    /// Event type filter entry; shape fixed by IStringFilterItem, both properties settable.
    /// </summary>
    public class PublicEventType : IStringFilterItem {
      public string DisplayName { get; set; }
      // The total number of items of tha type (without limitations)
      public int ItemCount { get; set; }
  }
}
