/*
 * Holds the public data settings in the shape the app reads: the same names and links as
 * XMLConfiguration, but with update intervals as TimeSpan values instead of minute counts, and
 * colours as dictionaries instead of lists of entries.
 */
using System;
using System.Collections.Generic;
using Skeleton.Mobile.Framework.Data.Models.Graphic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    /// <summary>
    /// Settings of the public data prepared for use; built by LoadingDataTools.LoadConfiguration.
    /// </summary>
    public class Configuration
    {
        public string FestivalName { get; set; }
        public string FestivalLink { get; set; }
        public string ForgottenPasswordLink { get; set; }
        public string UrlVisitorPage { get; set; }
        public string UrlAccreditationPage { get; set; }
        public string ContactOrganizer { get; set; }
        public BadgeBarCodeType AccreditationBarCodeType { get; set; }
        public TimeSpan PrivateUpdateTimeout { get; set; }
        public TimeSpan PublicUpdateTimeout { get; set; }
        public TimeSpan CustomPagesUpdateTimeout { get; set; }
        public TimeSpan NewsUpdateTimeout { get; set; }
        public TimeSpan NewsCustomPagesUpdateTimeout { get; set; }
        /// <summary>
        /// Section colours are keyed by an int and category colours by a string, matching the key
        /// types of SectionItem and CategoryItem.
        /// </summary>
        public Dictionary<int, PortableColor> SectionColors { get; set; }
        public Dictionary<string, PortableColor> CategoryColors { get; set; }
        /// <summary>
        /// Nullable, so null means no homepage id was given.
        /// </summary>
        public int? HomepageId { get; set; }
        public int? LoggedHomepageId { get; set; }
    }
}
