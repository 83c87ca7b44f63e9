/*
 * Shapes for reading one login. LoginDetailInput sends the login's Guid and an IsUtc flag, and the
 * reply is read into LoginDetailOutput, which gives the user, the login and logout dates and the
 * user's roles. Each Guid, int and DateTime in the reply is nullable, so a field the reply leaves
 * out reads as null rather than as a default value.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRootAttribute("loginDetailInput")]
    public class LoginDetailInput {

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid ID { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public bool IsUtc { get; set; }
    }

    /// <summary>
    /// The reply's root element must be named LoginDetailResult, not the class name.
    /// </summary>
    [XmlRootAttribute("LoginDetailResult")]
    public class LoginDetailOutput
    {
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid? ID { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? ID_User { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string User { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string UserName { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Email { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.DateTime? Date { get; set; }

        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.DateTime? DateLogout { get; set; }
        
        /// <summary>
        /// With XmlElement on a list, each role arrives as its own Roles element directly under the
        /// root, holding an ID and a DisplayName; there is no wrapping element.
        /// </summary>
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public List<Role> Roles { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.DateTime? DateLogoutPersistent { get; set; }
    }

    /// <summary>
    /// Role's elements also sit in the data contract namespace.
    /// </summary>
    public class Role {
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName { get; set; }
    }

}
