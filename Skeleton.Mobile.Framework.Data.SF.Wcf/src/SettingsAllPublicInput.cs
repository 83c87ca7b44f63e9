/*
 * XML request body under a settingsAllPublicInput root. It carries a display name, a hash, an
 * identifier and an optional login identifier as namespaced child elements.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("settingsAllPublicInput")]
    public class SettingsAllPublicInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID { get; set; }

        /// <summary>
        /// ID above is a string, while ID_Login is a nullable Guid, so the two identifiers are not
        /// interchangeable.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid? ID_Login { get; set; }
    }
}
