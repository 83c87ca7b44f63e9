/*
 * Request model for downloading a client's messages. It is serialized to XML under the root
 * mobileClientMessageAllMobileClientInput, with every element in the datacontract namespace. The
 * REST repository instead turns each set field into a query-string pair.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    [XmlRoot("mobileClientMessageAllMobileClientInput")]
    public class MobileClientMessageAllMobileClientInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ClientID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        /// <summary>
        /// Filled from the caller's lastNotificationId; the REST query leaves it out when null.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? ID { get; set; }

        /// <summary>
        /// SkeletonDeviceTokenManager does not set this, so the REST query skips it.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid? ID_Login { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_MobileApplication { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_MobilePlatform { get; set; }

        /// <summary>
        /// Nullable row limit taken from the caller's top; left out of the REST query when null.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? Top { get; set; }
    }
}
