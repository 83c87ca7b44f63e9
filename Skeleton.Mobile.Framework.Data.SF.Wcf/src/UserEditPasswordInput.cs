/*
 * XML request body under userEditPasswordInput carrying the login identifier, the new password and
 * the old password.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("userEditPasswordInput")]
    public class UserEditPasswordInput
    {
        /// <summary>
        /// Explicit element names repeat the property names, so renaming a property leaves the XML
        /// unchanged.
        /// </summary>
        [XmlElement("ID_Login", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid ID_Login { get; set; }

        [XmlElement("Password", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Password { get; set; }

        [XmlElement("PasswordOld", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string PasswordOld { get; set; }
    }
}
