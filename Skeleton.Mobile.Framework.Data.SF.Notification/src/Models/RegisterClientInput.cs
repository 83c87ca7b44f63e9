/*
 * Request body for registering a device token. SubscribeDevice builds it, and the chosen
 * repository sends it; the REST repository posts it to /Client/Register. Its XML root is
 * registerClientInput, with every element in the datacontract namespace.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    [XmlRoot("registerClientInput")]
    public class RegisterClientInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ClientID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DeviceID { get; set; }

        /// <summary>
        /// Comes from SubscribeDevice's optional oldTokenId, so it is null when the caller gives no
        /// earlier token.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DeviceIDOld { get; set; }

        /// <summary>
        /// Holds the authentication key for the "RegisterClient" operation.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_MobileApplication { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_MobilePlatform { get; set; }

    }
}
