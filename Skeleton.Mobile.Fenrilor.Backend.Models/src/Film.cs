/*
 * Describes a film in the public data, adding credits, languages, countries, genres, length,
 * release date, trailers and its own screenings to the shared item fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Film : FenrilorItem
    {
        public List<string> Actors { get; set; }
        public List<string> Directors { get; set; }
        public List<string> Languages { get; set; }
        public List<string> Subtitles { get; set; }
        public List<string> Countries { get; set; }
        public List<string> Genres { get; set; }
        /// <summary>
        /// Length in seconds; null when not given.
        /// </summary>
        public int? DurationSeconds { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public List<string> Trailers { get; set; }
        public List<Screening> Screenings { get; set; }

        /// <summary>
        /// Not read from or written to the file, so it stays null until set, unlike
        /// FilmPackageScreenings below, which starts as an empty list.
        /// </summary>
        [XmlIgnore]
        public List<Section> Sections { get; set; }

        /// <summary>
        /// Screenings of the packages holding this film; filled when the data is loaded.
        /// </summary>
        [XmlIgnore]
        public List<Screening> FilmPackageScreenings { get; set; } = new List<Screening>();
    }
}
