namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// A menu entry, from the public data or from the signed-in user's data.
    /// </summary>
    public class MenuItemData
    {
        public MenuItemType ItemType { get; set; }
        public int ItemId { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        /// <summary>
        /// Key of the font resource of the icon.
        /// </summary>
        public string FontFamily { get; set; }
        public bool UpperSeparator { get; set; }
        public bool Selected { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Item data, e.g. the id of a custom page.
        /// </summary>
        public string Data { get; set; }
    }
}
