using System.Xml.Serialization;
using Skeleton.Mobile.Framework.Data.Models.Graphic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Section
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public int FilmCount { get; set; }

        /// <summary>
        /// Taken from the configured section colours when the data is loaded.
        /// </summary>
        [XmlIgnore]
        public PortableColor Color { get; set; }
    }
}
