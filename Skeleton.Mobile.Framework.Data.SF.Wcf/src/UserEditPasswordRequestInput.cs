/*
 * XML request body under userEditPasswordRequestInput, carrying an email, a hash, an optional
 * login identifier and a user name as public fields.
 */
using System;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("userEditPasswordRequestInput")]
    public class UserEditPasswordRequestInput
    {
        [XmlElement("Email", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Email;

        [XmlElement("Hash", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash;

        /// <summary>
        /// Nullable, unlike ID_Login in UserEditPasswordInput, so this request can be built without
        /// a login identifier.
        /// </summary>
        [XmlElement("ID_Login", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public Guid? ID_Login;

        [XmlElement("UserName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string UserName;
    }
}
