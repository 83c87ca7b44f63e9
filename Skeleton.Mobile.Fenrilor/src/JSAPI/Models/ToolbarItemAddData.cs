namespace Skeleton.Mobile.Fenrilor.JSAPI.Models
{
    /// <summary>
    /// A toolbar button the page script adds; Click is the script sent back when it is tapped.
    /// </summary>
    public class ToolbarItemAddData
    {
        public string Id { get; set; }

        /// <summary>
        /// Key of the icon font among the app's font resources.
        /// </summary>
        public string FontKey { get; set; }

        public string Text { get; set; }

        public string Icon { get; set; }

        public string Click { get; set; }
    }
}
