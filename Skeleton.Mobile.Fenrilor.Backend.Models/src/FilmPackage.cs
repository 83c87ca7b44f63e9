/*
 * A bundle of films listed by FilmIds, with its own length and screenings; Sections is not
 * serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class FilmPackage : FenrilorItem
    {
        public int? DurationSeconds { get; set; }
        public List<int> FilmIds { get; set; }
        public List<Screening> Screenings { get; set; }

        [XmlIgnore]
        public List<Section> Sections { get; set; }
    }
}
