/*
 * XML request body holding one login identifier, serialized by XmlSerializer under a
 * loginRefreshInput root element.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("loginRefreshInput")]
    public class LoginRefreshInput
    {
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid ID_Login { get; set; }
    }
}
