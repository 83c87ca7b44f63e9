/*
 * XML request body for editing login details under a userEditLoginInput root. It mixes public
 * fields with one property, and XmlSerializer writes both kinds the same way.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("userEditLoginInput")]
    public class UserEditLoginInput
    {
        /// <summary>
        /// Order 1 to 5 fixes the element sequence alphabetically. Once any member sets Order,
        /// XmlSerializer requires it on every serialized member, so a new member needs one too.
        /// </summary>
        [XmlElement("DisplayName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework", Order = 1)]
        public string DisplayName;

        [XmlElement("Email", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework", Order = 2)]
        public string Email;

        [XmlElement("ID_Login", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework", Order = 3)]
        public Guid ID_Login { get; set; }

        [XmlElement("Phone", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework", Order = 4)]
        public string Phone;

        [XmlElement("UserName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework", Order = 5)]
        public string UserName;
    }
}
