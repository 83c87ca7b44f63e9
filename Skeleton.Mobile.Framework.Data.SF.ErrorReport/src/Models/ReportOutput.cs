/*
 * Reply to the Report operation; SendReportInternal counts the upload as saved only when ID is
 * non-null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Skeleton.Mobile.Framework.Data.SF.ErrorReport.Models
{
    [XmlRoot("ReportResult")]
    public class ReportOutput
    {
        [XmlElement(ElementName = "ID", Namespace = "http://schemas.datacontract.org/2004/07/Skeleton.ReportError")]
        public Nullable<int> ID { get; set; }
    }
}
