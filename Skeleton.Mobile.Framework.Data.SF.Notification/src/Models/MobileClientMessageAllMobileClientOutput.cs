/*
 * One message row returned by the download, matched by element name in the datacontract namespace.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    [XmlRoot(ElementName = "MobileClientMessageAllMobileClientOutput", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
    public class MobileClientMessageAllMobileClientOutput
    {
        [XmlElement(ElementName = "Content", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Content { get; set; }

        /// <summary>
        /// LoadJsonNotifications drops any row whose ID is null and turns each other row into a
        /// JsonNotification.
        /// </summary>
        [XmlElement(ElementName = "ID", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? ID { get; set; }

        [XmlElement(ElementName = "Sent", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public DateTime? Sent { get; set; }
    }
}
