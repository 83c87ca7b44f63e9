/*
 * Request body carrying a username, a password and browser text, along with optional persistence
 * values, under a loginNewInput root that has no namespace.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    [System.Xml.Serialization.XmlRootAttribute("loginNewInput")]
    public class LoginNewInput {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Browser { get; set; }
        
        /// <summary>
        /// Both persistence values are nullable, so either can be left unset instead of being sent
        /// with a default value.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid? ID_PersistentLogin { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public bool? IsPersistent { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Password { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Username { get; set; }
    }
}
