/*
 * Reads a UserNewRegistrationResult element holding an optional integer identifier and a list of
 * validation messages from the Utils namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("UserNewRegistrationResult")]
    public class UserNewRegistrationOutput
    {
        /// <summary>
        /// An int here, unlike the Guid identifiers in LoginNewOutput. It stays null when the
        /// response has no ID element.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? ID { get; set; }

        [XmlArray(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        [XmlArrayItem("ValidateMessage", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework.Utils")]
        public List<ValidateMessage> ValidationMessages { get; set; }
    }
}
