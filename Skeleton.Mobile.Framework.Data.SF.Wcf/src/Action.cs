/*
 * Request and reply shapes for an action check, serialized with XmlSerializer. ActionVerifyInput
 * becomes the request body, and the reply is read into ActionVerifyResult, which holds one
 * ActionVerifyOutput per returned item. All member elements sit in the data contract namespace.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    using System.Xml.Serialization;

    /// <summary>
    /// The root is named actionVerifyInput and has no namespace, so only its child elements are
    /// namespaced.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("actionVerifyInput")]
    public class ActionVerifyInput {
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? ID;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_Action;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid ID_Login;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_Table;
    }

    public class ActionVerifyResult {
        
        /// <summary>
        /// An XmlElement on an array writes the items as repeated sibling ActionVerifyOutput
        /// elements, with no wrapping element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public ActionVerifyOutput[] ActionVerifyOutput;
    }

    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
    public class ActionVerifyOutput {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID;
    }
}
