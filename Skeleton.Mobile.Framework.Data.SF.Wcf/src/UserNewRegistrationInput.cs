/*
 * XML request body for registering a user under userNewRegistrationInput. It holds display name,
 * email, hash, password, phone and user name as public fields, plus an external application
 * identifier and an external ID like those in LoginNewExternalInput.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models
{
    [XmlRoot("userNewRegistrationInput")]
    public class UserNewRegistrationInput
    {
        [XmlElement("DisplayName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName;

        [XmlElement("Email", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Email;

        [XmlElement("Hash", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash;

        [XmlElement("Password", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Password;

        [XmlElement("Phone", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Phone;

        [XmlElement("UserName", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string UserName;

        /// <summary>
        /// This element is named ID_LoginExternalApplication here, whereas LoginNewExternalInput
        /// uses ID_ExternalApplicationLogin. The two element names are not interchangeable.
        /// </summary>
        [XmlElement("ID_LoginExternalApplication", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_LoginExternalApplication;

        [XmlElement("ExternalID", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ExternalID;
    }
}
