namespace Skeleton.Mobile.Fenrilor.JSAPI.Models
{
    /// <summary>
    /// The id of a toolbar button the page script added and now removes.
    /// </summary>
    public class ToolbarItemRemoveData
    {
        public string Id { get; set; }
    }
}
