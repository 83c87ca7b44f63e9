namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// A picture by URL; Hash changes when the picture does.
    /// </summary>
    public class Document
    {
        public string Url { get; set; }
        public string Hash { get; set; }
    }
}
