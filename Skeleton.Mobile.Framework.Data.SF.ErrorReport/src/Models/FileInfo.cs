/*
 * One named binary attachment in a report, serialized as XML in the error service's data-contract
 * namespace; SendReport fills it with a log's name and bytes.
 */
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    [XmlRoot(Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
    public class FileInfo
    {
        [XmlElement(ElementName = "Data", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public byte[] Data { get; set; }
        [XmlElement(ElementName = "Nazev", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public string Nazev { get; set; }
    }
}
