namespace Skeleton.Mobile.Framework.Data.Models
{
    /// <summary>
    /// An item of a list with its identifier and the text shown for it.
    /// </summary>
    public class IDItem<T>
    {
        public IDItem()
        {
        }

        public IDItem(T id, string displayName)
        {
            this.ID = id;
            this.DisplayName = displayName;
        }

        public T ID { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Pickers and lists show the item by its text.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }

    /// <summary>
    /// An item whose text is also given by a resource key.
    /// </summary>
    public class LocalizedIDItem<T> : IDItem<T>
    {
        public string ResourceKey { get; set; }
    }
}
