using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Common part of a film and a film package.
    /// </summary>
    public abstract class FenrilorItem
    {
        public int SystemId { get; set; }
        public string MainTitle { get; set; }
        public string Description { get; set; }
        public string DescriptionShort { get; set; }
        public List<Document> Photos { get; set; }
        public List<int> SectionIds { get; set; }
    }
}
