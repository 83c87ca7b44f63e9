using System;
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// A person present at the festival (who is here).
    /// </summary>
    public class PersonHere
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// True for a man, false for a woman, null when unknown.
        /// </summary>
        public bool? Gender { get; set; }
        public bool HasEmail { get; set; }
        public bool HasImage { get; set; }
        /// <summary>
        /// URL of the photo.
        /// </summary>
        public string Image { get; set; }
        public DateTime? StayStart { get; set; }
        public DateTime? StayEnd { get; set; }
        public List<string> Badges { get; set; }
        public List<string> Companies { get; set; }
        public List<string> Countries { get; set; }
        public List<string> Professions { get; set; }
        public List<string> Sectors { get; set; }
    }
}
