/*
 * Request and reply shapes for fetching a document. DocumentDetailInput names the document by ID
 * together with Effect, Height and Width values, and DocumentDetailResult carries the returned
 * bytes.
 */
namespace Skeleton.Mobile.Framework.Data.SF.Wcf.WebRepositories.Models {
    using System.Xml.Serialization;

    /// <summary>
    /// The reply's root element must be named documentDetailOutput, not the class name.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("documentDetailOutput")]
    public class DocumentDetailResult {
        
        /// <summary>
        /// XmlSerializer reads and writes a byte array as base64 text inside the Content element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public byte[] Content { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute("documentDetailInput")]
    public class DocumentDetailInput {

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public string Effect { get; set; }

        /// <summary>
        /// Height and Width are nullable, so an unset size stays distinct from zero.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? Height { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int ID { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public System.Guid ID_Login { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.datacontract.org/2004/07/Skeleton.Framework")]
        public int? Width { get; set; }
    }
}
