namespace Skeleton.Mobile.Fenrilor.Backend.Models.Filters
{
    /// <summary>
    /// Base of the filter containers, so that XmlSerializer can read the list of them.
    /// </summary>
    public abstract class AbsFilterContainer : IFilterContainer
    {
        public FilterContainerType Type { get; set; }
        public string DisplayName { get; set; }
    }
}
