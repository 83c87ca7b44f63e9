using System.Xml.Serialization;
using Skeleton.Mobile.Framework.Data.Models.Graphic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Category
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// Taken from the configured category colours when the data is loaded.
        /// </summary>
        [XmlIgnore]
        public PortableColor Color { get; set; }
    }
}
