/*
 * One setting record read from XML: description, display name, identifier, module identifier,
 * settings-type identifier and value. Every field is kept as a string.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    /// <summary>
    /// The root sets only a namespace, so as a standalone root its element name defaults to the
    /// class name. Inside SettingsAllPublicResult, that class's XmlElement name applies instead.
    /// </summary>
    [XmlRoot(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
    public class SettingsAllPublicOutput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Description { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_Module { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_SettingsType { get; set; }

        /// <summary>
        /// Value stays a string whatever the settings type, so any conversion to a typed value
        /// happens outside this class.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Value { get; set; }
    }
}
