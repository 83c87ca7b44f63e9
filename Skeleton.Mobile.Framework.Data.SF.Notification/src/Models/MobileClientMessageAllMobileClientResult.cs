/*
 * Result envelope whose root sits in a different namespace from the output rows it holds.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Notification.Models
{
    [XmlRoot(ElementName = "MobileClientMessageAllMobileClientResult", Namespace = "http://www.vendor.example/mobile-framework")]
    public class MobileClientMessageAllMobileClientResult
    {
        /// <summary>
        /// XmlElement on a List serializes the rows as repeated sibling elements with no wrapping
        /// element around them.
        /// </summary>
        [XmlElement(ElementName = "MobileClientMessageAllMobileClientOutput", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public List<MobileClientMessageAllMobileClientOutput> MobileClientMessageAllMobileClientOutput { get; set; }
    }
}
