/*
 * Request body for removing a device token; the REST repository posts it to /Client/Unregister.
 * Unlike registration, it carries no platform and no previous token. Its Hash holds the key for
 * the "UnregisterClient" operation.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    [XmlRoot("unregisterClientInput")]
    public class UnregisterClientInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ClientID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DeviceID { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]

        public string ID_MobileApplication { get; set; }
    }
}
