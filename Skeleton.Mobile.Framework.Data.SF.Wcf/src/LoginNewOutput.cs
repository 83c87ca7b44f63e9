/*
 * XML result of a login call, read by XmlSerializer from a LoginNewResult element: two optional
 * identifiers and any validation messages.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("LoginNewResult")]
    public class LoginNewOutput
    {
        /// <summary>
        /// Both identifiers are nullable, so each stays null when the response omits it.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid? ID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid? ID_PersistentLogin { get; set; }

        /// <summary>
        /// The list wrapper uses the Skeleton.Framework namespace, while each ValidateMessage item
        /// uses Skeleton.Framework.Utils. Both must match the incoming XML, or the serializer
        /// ignores the items.
        /// </summary>
        [XmlArray(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        [XmlArrayItem("ValidateMessage", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework.Utils")]
        public List<ValidateMessage> ValidationMessages { get; set; }
    }
}
