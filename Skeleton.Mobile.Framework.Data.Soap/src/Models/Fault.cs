/*
 * XmlSerializer mapping for a SOAP fault. It covers the faultcode, the faultstring with its
 * xml:lang attribute, and a detail that holds an ExceptionDetail with a message, stack trace and
 * type name in the System.ServiceModel data-contract namespace. SoapManager.DeserializeFault reads
 * it with a root attribute in the configured SOAP namespace, which overrides the namespace set on
 * the Fault type.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.Soap.Models
{
    [XmlType(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class Fault
    {
        [XmlElement("faultcode", Namespace = "")]
        public string FaultCode { get; set; }

        [XmlElement("faultstring", Namespace = "")]
        public FaultString ErrorMessages { get; set; }

        [XmlElement("detail", Namespace = "")]
        public FaultDetail Detail { get; set; }
    }

    [XmlRoot(Namespace = "", IsNullable = false)]
    public class FaultString
    {
        [XmlAttribute("lang", Form = XmlSchemaForm.Qualified, Namespace = "http://www.w3.org/XML/1998/namespace")]
        public string Language { get; set; }

        /// <summary>
        /// XmlText binds the element's character content, so Message is the faultstring's text and
        /// Language comes from its xml:lang attribute.
        /// </summary>
        [XmlText]
        public string Message { get; set; }
    }

    [XmlRoot(Namespace = "", IsNullable = false)]
    public class FaultDetail
    {
        /// <summary>
        /// DeserializeFault reads the ExceptionDetail's Type as a type name and tries to create
        /// that exception with Message.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.datacontract.org/2004/07/System.ServiceModel")]
        public ExceptionDetail ExceptionDetail { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://schemas.datacontract.org/2004/07/System.ServiceModel")]
    [XmlRoot(Namespace = "http://schemas.datacontract.org/2004/07/System.ServiceModel", IsNullable = false)]
    public class ExceptionDetail
    {
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Type { get; set; }
    }
}
