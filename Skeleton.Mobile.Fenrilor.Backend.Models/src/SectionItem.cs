namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class SectionItem
    {
        public int SectionId { get; set; }
        /// <summary>
        /// Null leaves the section transparent.
        /// </summary>
        public string HexColor { get; set; }
    }
}
