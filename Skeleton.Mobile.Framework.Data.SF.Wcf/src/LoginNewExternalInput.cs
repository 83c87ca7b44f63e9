/*
 * XML request body for an external-application login. XmlSerializer writes it under a
 * loginNewExternalInput root element, and each property becomes a child element in the
 * Skeleton.Framework data-contract namespace.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("loginNewExternalInput")]
    public class LoginNewExternalInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Browser { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ExternalID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_ExternalApplicationLogin { get; set; }

        /// <summary>
        /// Nullable, so a caller can leave persistence unspecified instead of choosing true or
        /// false.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public bool? IsPersistent { get; set; }
    }
}
