/*
 * Request body that carries one login Guid: a loginLogoutInput root with no namespace, around a
 * namespaced ID_Login element.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    using System.Xml.Serialization;

    [System.Xml.Serialization.XmlRootAttribute("loginLogoutInput")]
    public class LoginLogoutInput {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid ID_Login { get; set; }
    }
}
