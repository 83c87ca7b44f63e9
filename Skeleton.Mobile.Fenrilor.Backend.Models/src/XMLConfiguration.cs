/*
 * Holds the settings block of the public data file in its stored form: names and links, the
 * barcode type, update intervals as minute counts, homepage ids, section and category colour
 * entries, and the selected filters.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Settings block of the public data file, as it is stored.
    /// </summary>
    public class XMLConfiguration
    {
        public string FestivalName { get; set; }
        public string FestivalLink { get; set; }
        public string ForgottenPasswordLink { get; set; }
        public string UrlVisitorPage { get; set; }
        public string UrlAccreditationPage { get; set; }
        public string ContactOrganizer { get; set; }
        public BadgeBarCodeType AccreditationBarCodeType { get; set; }
        /// <summary>
        /// Minutes as a double, so fractions are allowed; for example 0.5 means half a minute.
        /// </summary>
        public double PrivateUpdateTimeoutMinutes { get; set; }
        public double PublicUpdateTimeoutMinutes { get; set; }
        public double CustomPagesUpdateTimeoutMinutes { get; set; }
        public double NewsUpdateTimeoutMinutes { get; set; }
        public double NewsCustomPagesUpdateTimeoutMinutes { get; set; }
        public int? HomepageId { get; set; }
        public int? LoggedHomepageId { get; set; }
        /// <summary>
        /// Colours are lists of entries here, whereas Configuration holds them as dictionaries.
        /// </summary>
        public List<SectionItem> SectionColors { get; set; }
        public List<CategoryItem> CategoryColors { get; set; }
        public List<SelectedFilter> SelectedFilters { get; set; }
    }
}
