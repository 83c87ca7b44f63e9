namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class CategoryItem
    {
        public string CategoryName { get; set; }
        /// <summary>
        /// Null leaves the category transparent.
        /// </summary>
        public string HexColor { get; set; }
    }
}
