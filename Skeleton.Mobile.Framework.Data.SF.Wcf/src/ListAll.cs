/*
 * Shapes for a list request. ListAllInput names a table and a login together with DisplayName,
 * Hash and Top values, and the reply is read into ListAllResult. Each returned ListAllOutput also
 * implements the contracts' IListAll, so code above this layer can take the items without knowing
 * the XML types.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    using System;
    using System.Xml.Serialization;
    using ContractModels = Skeleton.Mobile.Framework.Data.SF.Contracts.Models;

    [XmlRootAttribute("listAllInput")]
    public class ListAllInput {

        [XmlElementAttribute(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName { get; set; }

        [XmlElementAttribute(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid ID_Login { get; set; }

        [XmlElementAttribute(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Hash { get; set; }

        [XmlElementAttribute(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID_Table { get; set; }
        
        /// <summary>
        /// Nullable, so Top can be left unset rather than sent as zero.
        /// </summary>
        [XmlElementAttribute(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? Top { get; set; }
    }

    public class ListAllResult {  
        /// <summary>
        /// The element name overrides the property name: three items are written as three sibling
        /// ListAllOutput elements, not ListAllOutputs, with no wrapping element.
        /// </summary>
        [XmlElementAttribute("ListAllOutput", Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public ListAllOutput[] ListAllOutputs { get; set; }
    }

    /// <summary>
    /// This root namespace applies only when an item is serialized on its own; inside
    /// ListAllResult, the element attribute on ListAllOutputs sets its name and namespace.
    /// </summary>
    [XmlRootAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
    public class ListAllOutput : ContractModels.IListAll {
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ID { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public bool IsActive { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string DisplayName { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string ResourceKey { get; set; }
        
        [XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Note { get; set; }
    }
}
